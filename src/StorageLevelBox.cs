/*
 * Stores a state value per level ID in ObscuredPrefs. SetLocalData updates the state of an
 * existing level record or appends one with the next unique ID, then saves that record. Load
 * restores records 1 to the stored count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class StorageLevelBoxData {
    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt LevelID;
    public ObscuredInt State;
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        var prefsKey = key + UniqueID.ToString();
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(prefsKey));
        // LevelID and State are read by position in the same order Save writes them.
        LevelID = int.Parse(sLine[0]);
        State = int.Parse(sLine[1]);
    }
    public void Save() {
        var prefsKey = Key + UniqueID.ToString();
        ObscuredPrefs.SetString(prefsKey, LocalStorageHelper.ArrayToString(LevelID, State));
    }
}

public class StorageLevelBoxModel : StorageModel {
    public ObscuredInt SaveCount;
    public List<StorageLevelBoxData> Datas = new List<StorageLevelBoxData>();

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveCount = ObscuredPrefs.GetInt(SaveKey);
        for (int i = 0; i < SaveCount; i++) {
            var item = new StorageLevelBoxData();
            item.Load(SaveKey, i + 1);
            Datas.Add(item);
        }
    }
    public override void Save() {
        ObscuredPrefs.SetInt(SaveKey, Datas.Count);
    }

    public void SetLocalData(ObscuredInt levelId, ObscuredInt state) {
        var item = GetLocalData(levelId);
        if (item == null) {
            item = new StorageLevelBoxData();

            // Unique IDs start at 1 because the counter rises before use, matching Load's i + 1.
            SaveCount++;
            item.SetKeyAndUniqueID(SaveKey, SaveCount);
            item.LevelID = levelId;
            item.State = state;
            Datas.Add(item);
            Save();
        }
        else {
            item.State = state;
        }
        item.Save();
    }

    public StorageLevelBoxData GetLocalData(ObscuredInt levelId) {
        StorageLevelBoxData data = null;
        // With no early break, the last record with a matching level ID is returned; null tells
        // SetLocalData to create one.
        for (int i = 0; i < Datas.Count; i++) {
            if (Datas[i].LevelID == levelId) {
                data = Datas[i];
            }
        }
        return data;
    }
}
