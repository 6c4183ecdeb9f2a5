/*
 * Keeps per-event totals of money spent and times joined in ObscuredPrefs. The model's key holds
 * the number of records, and record n (1-based) lives under that key followed by n, as three
 * values: event id, money and join count. Load reads records 1 up to the stored count in order.
 * AddLocalData finds the record by event id, creates the next numbered one when none exists, then
 * adds to it and writes it back.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One event's spending and join count, stored under the model key followed by its 1-based id.
/// </summary>
public class StorageActiveMoneyData {
    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt ActiveID;
    public ObscuredFloat MoneyFly;
    public ObscuredInt JoinNum;
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        // For example, key "K" with id 3 reads the entry "K3", whose values come back in the order
        // Save wrote them.
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(key + UniqueID.ToString()));
        ActiveID = int.Parse(sLine[0]);
        // Parsed with the invariant culture, so a decimal point written under one locale reads
        // back the same under another.
        MoneyFly = float.Parse(sLine[1], CultureInfo.InvariantCulture);
        JoinNum = int.Parse(sLine[2]);
    }
    public void Save() {
        ObscuredPrefs.SetString(Key + UniqueID.ToString(), LocalStorageHelper.ArrayToString(ActiveID, MoneyFly, JoinNum));
    }
}

public class StorageActiveMoneyModel : StorageModel {
    public ObscuredInt SaveCount;
    public List<StorageActiveMoneyData> Datas = new List<StorageActiveMoneyData>();

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveCount = ObscuredPrefs.GetInt(SaveKey);
        for (int i = 0; i < SaveCount; i++) {
            var item = new StorageActiveMoneyData();
            item.Load(SaveKey, i + 1);
            Datas.Add(item);
        }
    }
    public override void Save() {
        ObscuredPrefs.SetInt(SaveKey, Datas.Count);
    }

    // Adds to the event's record, making it on first use.
    public void AddLocalData(int activeID, float addCount, int joinNum) {
        // The lookup is by event id, so an event keeps a single record. A new record's number is
        // stored in the count before the record itself is written.
        var item = GetLocalData(activeID);
        if (item == null) {
            SaveCount++;
            item = new StorageActiveMoneyData();
            item.SetKeyAndUniqueID(SaveKey, SaveCount);
            item.ActiveID = activeID;
            Datas.Add(item);
            Save();
        }
        item.MoneyFly += addCount;
        item.JoinNum += joinNum;
        item.Save();
    }

    public StorageActiveMoneyData GetLocalData(int activeID) {
        return Datas.Find(d => d.ActiveID == activeID);
    }
}
