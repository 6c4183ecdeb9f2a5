// Stand-in for the battle's air-drop manager: holds the ids of the air-drop items picked up.
using System.Collections.Generic;

public class BattleDropMgr
{
    public static readonly BattleDropMgr Ins = new BattleDropMgr();
    public readonly List<int> pickupItems = new List<int>();

    public int GetPickupItemNum()
    {
        return pickupItems.Count;
    }
}
