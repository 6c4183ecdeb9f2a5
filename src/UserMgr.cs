/// <summary>
/// The player's account: a player who has not unlocked a second level is new.
/// </summary>
public class UserMgr {
    private static UserMgr instance;
    public static UserMgr Instance {
        get { return instance ?? (instance = new UserMgr()); }
    }

    public bool IsNewUser() {
        return LevelPatternMgr.Instance.GetCurUnlockNum() <= 1;
    }
}
