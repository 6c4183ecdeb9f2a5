using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A save-data model stored under SaveKey; the plain model keeps one string value.
/// </summary>
public class StorageModel {
    public bool IsLoad;
    public string SaveKey;
    public string SaveValue;

    public virtual void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveValue = ObscuredPrefs.GetString(SaveKey);
    }

    public virtual void Save() {
        ObscuredPrefs.SetString(SaveKey, SaveValue);
    }
}
