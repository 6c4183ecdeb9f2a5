/*
 * Keeps an append-only list of records in ObscuredPrefs, each holding an active ID with money
 * spent and money gained. Load reads the stored count and loads records with IDs 1 to that count.
 * AddLocalData assigns the next ID, stores the new count and then the record string, and
 * GetLocalData filters the records by active ID.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class StorageInvestRecordData {
    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt ActiveID;
    public ObscuredInt MoneyCost;
    public ObscuredInt MoneyGet;
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        // The record key is the model key followed by the unique ID, and Load reads the three
        // fields in the order Save writes them.
        var prefsKey = key + UniqueID.ToString();
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(prefsKey));
        ActiveID = int.Parse(sLine[0]);
        MoneyCost = int.Parse(sLine[1]);
        MoneyGet = int.Parse(sLine[2]);
    }
    public void Save() {
        var prefsKey = Key + UniqueID.ToString();
        ObscuredPrefs.SetString(prefsKey, LocalStorageHelper.ArrayToString(ActiveID, MoneyCost, MoneyGet));
    }
}

public class StorageInvestRecordModel : StorageModel {
    public ObscuredInt SaveCount;
    public List<StorageInvestRecordData> Datas = new List<StorageInvestRecordData>();

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveCount = ObscuredPrefs.GetInt(SaveKey);
        for (int i = 0; i < SaveCount; i++) {
            var item = new StorageInvestRecordData();
            item.Load(SaveKey, i + 1);
            Datas.Add(item);
        }
    }
    public override void Save() {
        ObscuredPrefs.SetInt(SaveKey, Datas.Count);
    }

    public void AddLocalData(ObscuredInt activeID, ObscuredInt moneyCost, ObscuredInt moneyGet) {
        StorageInvestRecordData data = new StorageInvestRecordData();
        // Incrementing before assignment makes IDs 1-based, matching the i + 1 IDs Load reads.
        SaveCount++;
        data.SetKeyAndUniqueID(SaveKey, SaveCount);
        data.ActiveID = activeID;
        data.MoneyCost = moneyCost;
        data.MoneyGet = moneyGet;
        Datas.Add(data);
        Save();
        data.Save();
    }
    /// <summary>
    /// Returns a new list of every record with the given active ID, in insertion order, or an empty
    /// list when none match.
    /// </summary>
    public List<StorageInvestRecordData> GetLocalData(ObscuredInt activeID) {
        List<StorageInvestRecordData> datas = new List<StorageInvestRecordData>();
        for (int i = 0; i < Datas.Count; i++) {
            if (Datas[i].ActiveID == activeID) {
                datas.Add(Datas[i]);
            }
        }
        return datas;
    }
}
