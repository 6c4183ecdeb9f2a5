/// <summary>
/// The player's progress through the levels: the number of unlocked levels, kept in the save data.
/// </summary>
public class LevelPatternMgr {
    private static LevelPatternMgr instance;
    public static LevelPatternMgr Instance {
        get { return instance ?? (instance = new LevelPatternMgr()); }
    }

    public int GetCurUnlockNum() {
        int num;
        int.TryParse(LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_LevelUnlockNum).SaveValue, out num);
        return num;
    }
}
