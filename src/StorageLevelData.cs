/*
 * One level record holding a level ID, three task IDs and a state, saved as a single delimited
 * string under the owner key with the unique ID appended. Load reads the five fields back by
 * position in the order Save writes them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class StorageLevelData {
    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt levelID;
    public ObscuredInt taskID1;
    public ObscuredInt taskID2;
    public ObscuredInt taskID3;
    public ObscuredInt levelState;
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        var prefsKey = key + UniqueID.ToString();
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(prefsKey));
        levelID = int.Parse(sLine[0]);
        taskID1 = int.Parse(sLine[1]);
        taskID2 = int.Parse(sLine[2]);
        taskID3 = int.Parse(sLine[3]);
        levelState = int.Parse(sLine[4]);
    }
    public void Save() {
        var prefsKey = Key + UniqueID.ToString();
        ObscuredPrefs.SetString(prefsKey, LocalStorageHelper.ArrayToString(levelID, taskID1, taskID2, taskID3, levelState));
    }
}
