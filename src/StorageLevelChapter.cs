/*
 * Stores completion state per chapter and difficulty in ObscuredPrefs. Load restores records 1 to
 * the stored count. AddLocalData always appends a new record with the next unique ID and returns
 * it, and GetLocalData looks one up by chapter and difficulty.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class StorageLevelChapterData {
    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt Chapter;
    public ObscuredInt Diffcult;
    public ObscuredInt CompoleteState;
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        var prefsKey = key + UniqueID.ToString();
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(prefsKey));
        Chapter = int.Parse(sLine[0]);
        Diffcult = int.Parse(sLine[1]);
        CompoleteState = int.Parse(sLine[2]);
    }
    public void Save() {
        var prefsKey = Key + UniqueID.ToString();
        ObscuredPrefs.SetString(prefsKey, LocalStorageHelper.ArrayToString(Chapter, Diffcult, CompoleteState));
    }
}

public class StorageLevelChapterModel : StorageModel {
    public ObscuredInt SaveCount;
    public List<StorageLevelChapterData> Datas = new List<StorageLevelChapterData>();

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveCount = ObscuredPrefs.GetInt(SaveKey);

        for (int i = 0; i < SaveCount; i++) {
            var item = new StorageLevelChapterData();
            item.Load(SaveKey, i + 1);
            Datas.Add(item);
        }
    }
    public override void Save() {
        ObscuredPrefs.SetInt(SaveKey, Datas.Count);
    }

    /// <summary>
    /// No check is made for an existing chapter and difficulty, so two calls for the same pair
    /// store two records.
    /// </summary>
    public StorageLevelChapterData AddLocalData(ObscuredInt chapter, ObscuredInt diffcult, ObscuredInt completeState) {
        SaveCount++;
        var item = new StorageLevelChapterData();
        item.SetKeyAndUniqueID(SaveKey, SaveCount);
        item.Chapter = chapter;
        item.Diffcult = diffcult;
        item.CompoleteState = completeState;
        item.Save();
        Datas.Add(item);
        // Save writes Datas.Count as the count, so records appended here load next time as IDs 1
        // to that count.
        Save();

        return item;
    }

    public StorageLevelChapterData GetLocalData(ObscuredInt chapter, ObscuredInt diffcult) {
        StorageLevelChapterData data = null;
        // Both chapter and difficulty must match; the loop keeps the last match, so for a
        // duplicated pair the most recently added record is returned, and null means none.
        for (int i = 0; i < Datas.Count; i++) {
            if (Datas[i].Chapter == chapter && Datas[i].Diffcult == diffcult) {
                data = Datas[i];
            }
        }
        return data;
    }
}
