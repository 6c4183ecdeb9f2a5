using System;
using System.Linq;

/// <summary>
/// The player's progress through the levels: the number of unlocked levels, kept in the save data.
/// </summary>
public class LevelPatternMgr {
    private static LevelPatternMgr instance;
    public static LevelPatternMgr Instance {
        get { return instance ?? (instance = new LevelPatternMgr()); }
    }

    public int GetCurUnlockNum() {
        int unlockNum;
        int.TryParse(LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_LevelUnlockNum).SaveValue, out unlockNum);
        return unlockNum;
    }

    // The last unlocked level in id order, or null while none is unlocked.
    public LevelAttr GetHighestUnlockLevel() {
        int unlockNum = GetCurUnlockNum();
        if (unlockNum <= 0) {
            return null;
        }
        var levels = DataCenter.Instance.LevelAttrDB.Values.OrderBy(l => l.id).ToList();
        return levels[Math.Min(unlockNum, levels.Count) - 1];
    }
}
