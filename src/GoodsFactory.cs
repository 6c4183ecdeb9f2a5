/// <summary>
/// Goods of every kind, by the type that the server and the save data name them with.
/// </summary>
public class GoodsFactory {
    /// <summary>
    /// Numbered from 1: TFire_Item is 1 and TFire_Gun is 11. The ints in server messages map onto
    /// these values.
    /// </summary>
    public enum Types {
        TFire_Item = 1,
        TFire_TrueItem,
        TFire_LevelRewardAction,
        TFire_TreasureActID,
        TFire_CheckinGetCounts,
        TFire_ActiveGetTimes,
        TFire_ActiveCostMoney,
        TFire_ActiveID,
        TFire_ActiveSorceExchange,
        TFire_LevelUnlockNum,
        TFire_Gun,
    }

    public struct GoodsStandard {
        public Types GoodsType;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GoodsID;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Number;
    }

    /// <summary>
    /// Only item goods are added; other types change nothing.
    /// </summary>
    public static void AddGoods(GoodsStandard goods) {
        if (goods.GoodsType == Types.TFire_Item) {
            ItemMgr.Instance.AddItem(goods.GoodsID, goods.Number);
        }
    }

    /// <summary>
    /// Only items can be paid with; any other type gives false.
    /// </summary>
    public static bool CanCostGoods(Types type, int goodsID, int number) {
        return type == Types.TFire_Item && ItemMgr.Instance.GetItemNum(goodsID) >= number;
    }

    public static bool CanCostGoods(GoodsStandard goods) {
        return CanCostGoods(goods.GoodsType, goods.GoodsID, goods.Number);
    }

    /// <summary>
    /// Checks first and changes nothing on failure. Example: holding 50 of item 2101, a cost of 30
    /// leaves 20, then a second cost of 30 returns false.
    /// </summary>
    public static bool CostGoods(GoodsStandard goods) {
        if (!CanCostGoods(goods)) {
            return false;
        }
        ItemMgr.Instance.AddItem(goods.GoodsID, -goods.Number);
        return true;
    }

    public static string GetIconName(GoodsStandard goods) {
        // The id must be in the Items table, or the dictionary lookup throws.
        return DataCenter.Instance.ItemsDB[goods.GoodsID].pic;
    }

    public static string GetGoodsName(GoodsStandard goods) {
        return DataCenter.Instance.ItemsDB[goods.GoodsID].name;
    }
}
