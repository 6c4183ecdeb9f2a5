/*
 * Stores item counts in ObscuredPrefs, one record per item ID. Load reads the record count and
 * loads records 1 to that count. AddLocalData either raises an existing record's Number or creates
 * a record with the next unique ID, then saves that record, and GetLocalData finds a record by
 * item ID.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class StorageItemData {
    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt ItemID;
    public ObscuredInt Number;
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        var prefsKey = key + UniqueID.ToString();
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(prefsKey));
        ItemID = int.Parse(sLine[0]);
        Number = int.Parse(sLine[1]);
    }
    public void Save() {
        var prefsKey = Key + UniqueID.ToString();
        ObscuredPrefs.SetString(prefsKey, LocalStorageHelper.ArrayToString(ItemID, Number));
    }
}

public class StorageItemModel : StorageModel {
    public ObscuredInt SaveCount;
    public List<StorageItemData> Datas = new List<StorageItemData>();

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveCount = ObscuredPrefs.GetInt(SaveKey);
        for (int i = 0; i < SaveCount; i++) {
            var item = new StorageItemData();
            item.Load(SaveKey, i + 1);
            Datas.Add(item);
        }
    }
    public override void Save() {
        ObscuredPrefs.SetInt(SaveKey, Datas.Count);
    }

    public void AddLocalData(int itemID, int addNumber = 1) {
        var item = GetLocalData(itemID);
        if (item == null) {
            SaveCount++;
            item = new StorageItemData();

            item.SetKeyAndUniqueID(SaveKey, SaveCount);
            item.ItemID = itemID;
            // A new record starts with Number 0, so adding 3 gives 3, and a later call adding 2 to
            // the same item gives 5 through the other branch.
            item.Number += addNumber;
            Datas.Add(item);
            // The count is written only when a record is added; a plain Number change rewrites
            // just that record.
            Save();
        }
        else {
            item.Number += addNumber;
        }
        item.Save();
    }

    public StorageItemData GetLocalData(int ItemID) {
        StorageItemData data = null;
        // The loop does not stop at a match, so with duplicate item IDs the last one wins; null
        // means the item is absent.
        for (int i = 0; i < Datas.Count; i++) {
            if (Datas[i].ItemID == ItemID) {
                data = Datas[i];
            }
        }
        return data;
    }
}
