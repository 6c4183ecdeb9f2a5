/// <summary>
/// The player's item counts, kept in the StorageItemModel save data.
/// </summary>
public class ItemMgr {
    private static ItemMgr instance;
    public static ItemMgr Instance {
        get { return instance ?? (instance = new ItemMgr()); }
    }

    private StorageItemModel Model {
        get { return LocalStorageMgr.Instance.GetLocalData<StorageItemModel>(GoodsFactory.Types.TFire_Item); }
    }

    public int GetItemNum(int itemID) {
        StorageItemData item = Model.GetLocalData(itemID);
        return item != null ? (int)item.Number : 0;
    }

    // The items of this battle's stock: the air-drop items picked up.
    public int GetBattleItemNum(int itemID) {
        return BattleDropMgr.Ins.pickupItems.FindAll(id => id == itemID).Count;
    }

    public void AddItem(int itemID, int number) {
        Model.AddLocalData(itemID, number);
    }

    public void ClearLocalData(int itemID) {
        StorageItemData item = Model.GetLocalData(itemID);
        if (item != null) {
            item.Number = 0;
            item.Save();
        }
    }
}
