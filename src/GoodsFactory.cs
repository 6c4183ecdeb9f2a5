/// <summary>
/// Goods of every kind, by the type that the server and the save data name them with.
/// </summary>
public class GoodsFactory {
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
    }
}
