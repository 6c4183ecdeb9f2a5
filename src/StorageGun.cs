/*
 * Persists weapons and weapon backpacks through ObscuredPrefs. StorageGunModel.Load reads a count
 * under the model key and loads weapon records with IDs 1 to that count as StorageGunData.
 * LoadBackpack then derives three keys from the same model key and loads each backpack as
 * StorageBackpackData. A backpack holds numbered slots whose values are weapon unique IDs, and
 * adding a slot also updates that backpack's stored slot count. Load must run before the other
 * calls, since every prefs key is built from SaveKey and the backpack keys derived from it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One weapon record, stored as a single delimited string under the model key with the unique ID
/// appended.
/// </summary>
public class StorageGunData {
    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt Level;
    public ObscuredInt WeaponID;
    public ObscuredBool State;
    public ObscuredInt Quality; //品质
    public ObscuredInt QualityGrade; //品质等阶
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        // Load and Save build the same key by concatenation, so a record with ID 3 under key K is
        // read from and written to K3.
        var prefsKey = key + UniqueID.ToString();
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(prefsKey));
        // Fields are read by position in the same order Save writes them; changing one order
        // without the other misreads every stored record.
        Level = int.Parse(sLine[0]);
        WeaponID = int.Parse(sLine[1]);
        State = bool.Parse(sLine[2]);
        Quality = int.Parse(sLine[3]);
        QualityGrade = int.Parse(sLine[4]);
    }
    public void Save() {
        var prefsKey = Key + UniqueID.ToString();
        ObscuredPrefs.SetString(prefsKey, LocalStorageHelper.ArrayToString(Level, WeaponID, State, Quality, QualityGrade));
    }
}

public class StorageBackpackData {
    public ObscuredString key = string.Empty;
    /// <summary>
    /// 背包的ID
    /// </summary>
    public ObscuredInt BackpackId = -1;
    public ObscuredInt BackpackCoun = 0;
    /// <summary>
    /// 背包容量
    /// </summary>
    public List<Create> Backpack = new List<Create>();
    public string myKey;
    // 背包销量保存的Key

    public void Locl() {
        // The count key combines the owner key and backpack id, so each backpack keeps its own
        // slot count; slot i is checked under the same parts plus i.
        myKey = LocalStorageHelper.ArrayToString(key, BackpackId);
        BackpackCoun = ObscuredPrefs.GetInt(myKey);
        for (var i = 0; i < BackpackCoun; i++) {
            Create data;
            // Slots below the count that were never set are skipped.
            if (!ObscuredPrefs.HasKey(LocalStorageHelper.ArrayToString(key, BackpackId, i))) continue;
            var gununiqueID = ObscuredPrefs.GetInt(LocalStorageHelper.ArrayToString(key, BackpackId, i));
            // A slot already in the list is updated in place, so calling Locl again does not add a
            // second entry for the same location.
            if (IsExist(i, out data)) {
                data.Value = gununiqueID;
            }
            else {
                data.Id = i;
                data.Value = gununiqueID;
                Backpack.Add(data);
            }
        }
        //第一次存入
        if (BackpackCoun == 0) {
            // With no stored slots, slot 0 is seeded through SetValue, which raises the count to 1
            // and writes both the count and the slot.
            SetValue(0, 1101);
        }
    }

    private void Save(int location) {
        // SetValue calls this after the slot is in the list, so the lookup finds it; the slot
        // value is written under a key built from myKey and the location.
        IsExist(location, out Create data);
        ObscuredPrefs.SetInt(LocalStorageHelper.ArrayToString(myKey, location), data.Value);
    }

    /// <summary>
    /// 存储
    /// </summary>
    /// <param name="location">背包位置</param>
    /// <param name="value">唯一Id</param>
    public void SetValue(int location, ObscuredInt value) {
        // Only a new location raises the stored count, to one past the highest location, which is
        // how far Locl reads; overwriting an existing slot leaves the count unchanged.
        if (IsExist(location, out Create data))
            data.Value = value;
        else {
            data.Id = location;
            data.Value = value;
            Backpack.Add(data);
            // For example, a count of 2 and a new location 5 give 6, while a new location 0 with a
            // count of 3 keeps 3.
            BackpackCoun = Mathf.Max(BackpackCoun, location + 1);
            ObscuredPrefs.SetInt(myKey, BackpackCoun);
        }
        Save(location);
    }

    public bool IsExist(int id, out Create create) {
        // When nothing matches, the out value is a fresh unlisted Create with Id -1, which Locl
        // and SetValue fill in and add themselves.
        create = new Create();
        for (int i = 0; i < Backpack.Count; i++) {
            if (Backpack[i].Id == id) {
                create = Backpack[i];
                return true;
            }
        }
        return false;
    }

    public class Create {
        public ObscuredInt Id = -1; //位置
        public ObscuredInt Value = 0; //对应唯一Id
        public Create() { }
    }
}

public class StorageGunModel : StorageModel {
    public ObscuredInt SaveCount;
    public List<StorageGunData> Datas = new List<StorageGunData>();
    public ObscuredString BackpackSaveKey;
    public ObscuredString BackpackUseSaveKey;
    public ObscuredString BackpackArchive;
    private ObscuredString sBackpack = "Backpack";
    private ObscuredString sBackpackUse = "BackpackUse";
    private ObscuredString sArchive = "Archive";
    public List<StorageBackpackData> Backpack = new List<StorageBackpackData>();

    public ObscuredInt BackpackSaveCount = 0;

    //枪械背包
    public ObscuredInt curUseBackpack = 0;
    public bool isArchive;

    public void AddLocalData(ObscuredInt weaponID, ObscuredInt level, ObscuredInt quality, ObscuredInt qualityGrade) {
        // The counter rises before use, so unique IDs start at 1 and match the i + 1 IDs that Load
        // reads.
        SaveCount += 1;
        var item = new StorageGunData();
        item.SetKeyAndUniqueID(SaveKey, SaveCount);
        item.Level = level;
        item.WeaponID = weaponID;
        item.Quality = quality;
        item.QualityGrade = qualityGrade;
        Datas.Add(item);
        item.Save();
        // Save stores Datas.Count as the record count, which Load later uses as the highest ID to
        // read.
        Save();
    }
    public void SetLocalData(ObscuredInt uniqueID, ObscuredInt level, ObscuredInt quality, ObscuredInt qualityGrade) {
        for (int i = 0; i < Datas.Count; i++) {
            // Only the first record with this unique ID is changed and saved; with no match
            // nothing is written.
            if (Datas[i].UniqueID == uniqueID) {
                Datas[i].Level = level;
                Datas[i].Quality = quality;
                Datas[i].QualityGrade = qualityGrade;
                Datas[i].Save();
                break;
            }
        }
    }

    public void SetLocalData(ObscuredInt uniqueID, bool state) {
        for (int i = 0; i < Datas.Count; i++) {
            if (Datas[i].UniqueID == uniqueID) {
                Datas[i].State = state;
                Datas[i].Save();
                break;
            }
        }
    }

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveCount = ObscuredPrefs.GetInt(SaveKey);
        for (int i = 0; i < SaveCount; i++) {
            var item = new StorageGunData();
            item.Load(SaveKey, i + 1);
            Datas.Add(item);
        }
        // Backpacks load after SaveKey is set because all their keys are derived from it.
        LoadBackpack();
    }
    public override void Save() {
        ObscuredPrefs.SetInt(SaveKey, Datas.Count);
    }

    public void SetAddisArchive() {
        isArchive = true;
        // The flag is written at once under the archive key that LoadBackpack reads back.
        ObscuredPrefs.SetBool(BackpackArchive, isArchive);
    }

    public  void LoadBackpack() {
        // Each of the three backpack keys is the model key with a fixed suffix appended.
        BackpackSaveKey = SaveKey + sBackpack;
        BackpackUseSaveKey = SaveKey + sBackpackUse;
        BackpackArchive = SaveKey + sArchive;
        BackpackSaveCount = ObscuredPrefs.GetInt(BackpackSaveKey);
        curUseBackpack = ObscuredPrefs.GetInt(BackpackUseSaveKey);
        isArchive = ObscuredPrefs.GetBool(BackpackArchive);
        for (int i = 0; i < BackpackSaveCount; i++) {
            // Ids below the count that no backpack was created with are skipped.
            if (!ObscuredPrefs.HasKey(LocalStorageHelper.ArrayToString(BackpackSaveKey, i))) continue;
            StorageBackpackData item = new StorageBackpackData();
            item.key = BackpackSaveKey;
            item.BackpackId = i;
            item.Locl();
            Backpack.Add(item);

        }
        //说明是第一次
        if(BackpackSaveCount == 0) {
            // On first run two backpacks are created: each fresh instance from IsExist has
            // BackpackId -1, so Creation gives the first id 0 (count 0 to 1) and the second id 1
            // (count 1 to 2).
            if (!IsExist(0, out StorageBackpackData data))
                Creation(data);
            if (!IsExist(1, out data))
                Creation(data);
        }
    }
    /// <summary>
    /// 储存背包
    /// </summary>
    /// <param name="BackpackId"></param>
    /// <param name="location"></param>
    /// <param name="value"></param>
    public void SetBackpack(int BackpackId, int location, ObscuredInt value) {
        // A missing backpack reuses the fresh instance from IsExist with the requested id, which
        // Creation keeps because it is not negative; its stored slots are loaded before the new
        // value is written.
        if (IsExist(BackpackId, out StorageBackpackData data)) {
            data.SetValue(location, value);
        }
        else {
            //创建背包
            data.BackpackId = BackpackId;
            Creation(data);
            data.SetValue(location, value);
        }
    }
    /// <summary>
    /// 创建背包
    /// </summary>
    public void Creation(StorageBackpackData data) {
        // Creation relies on BackpackSaveKey, which LoadBackpack sets, so it is only meaningful
        // after LoadBackpack has run.
        data.key = BackpackSaveKey;
        // A backpack without an id gets the next one in sequence; the stored count, one past the
        // highest id, is raised only after Locl has read any existing slots.
        if (data.BackpackId < 0)
            data.BackpackId = BackpackSaveCount;
        data.Locl();
        Backpack.Add(data);
        // For example, with a count of 2, id 5 raises it to 6 and id 0 leaves it at 2; the count
        // is written at once so the next LoadBackpack scans up to it.
        BackpackSaveCount = Mathf.Max(BackpackSaveCount, data.BackpackId + 1);
        ObscuredPrefs.SetInt(BackpackSaveKey, BackpackSaveCount);
    }
    public bool IsExist(int BackpackId, out StorageBackpackData backpack) {
        // When no backpack matches, the out value is a new StorageBackpackData with id -1, which
        // SetBackpack and LoadBackpack pass to Creation as the backpack to add.
        backpack = new StorageBackpackData();
        for (int i = 0; i < Backpack.Count; i++) {
            if (Backpack[i].BackpackId == BackpackId) {
                backpack = Backpack[i];
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 标记使用背包
    /// </summary>
    /// <param name="useBackpackId"></param>
    public void SetUseBackpack(ObscuredInt useBackpackId) {
        // The id is stored as given and is not checked against the loaded backpacks.
        curUseBackpack = useBackpackId;
        ObscuredPrefs.SetInt(BackpackUseSaveKey, curUseBackpack);
    }
}
