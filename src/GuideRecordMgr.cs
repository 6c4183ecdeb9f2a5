/// <summary>
/// The guide's record of what the player has done; counts the gun changes.
/// </summary>
public class GuideRecordMgr {
    private static GuideRecordMgr instance;
    public static GuideRecordMgr Instance {
        get { return instance ?? (instance = new GuideRecordMgr()); }
    }

    public int changeGunTimes;

    public void AddChangeGunTimes(int times) {
        changeGunTimes += times;
    }
}
