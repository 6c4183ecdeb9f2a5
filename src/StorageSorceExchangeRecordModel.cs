/*
 * Stores activity records in ObscuredPrefs. SaveKey and SaveValue form the model's own record,
 * while SaveInfo and LoadInfo write and read one value per key, built from actId, SaveKey, a type
 * and an id.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class StorageSorceExchangeRecordModel : StorageModel {
    public string key = string.Empty;
    public string value = "0";
    public string actId = string.Empty;

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveValue = ObscuredPrefs.GetString(SaveKey);
    }

    public override void Save() {
        ObscuredPrefs.SetString(SaveKey, SaveValue);
    }

    public void SpecificLoad() {
        value = ObscuredPrefs.GetString(key, "0");
    }

    public void SpecificSave() {
        ObscuredPrefs.SetString(key, value);
    }

    public void SaveInfo(string type, string id, string newValue) {
        key = LocalStorageHelper.ArrayToString(actId, SaveKey, type, id);
        value = newValue;
        SpecificSave();
    }

    public int LoadInfo(string type, string id) {
        key = LocalStorageHelper.ArrayToString(actId, SaveKey, type, id);
        SpecificLoad();
        // A key that was never written reads as "0", so LoadInfo returns 0.
        return int.Parse(value);
    }
}
