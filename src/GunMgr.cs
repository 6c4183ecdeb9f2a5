using System.Collections.Generic;

/// <summary>
/// The player's guns over the StorageGunModel save data: a gun is made from its row of the weapon
/// table, and a backpack slot holds the id of the gun it equips.
/// </summary>
public class GunMgr {
    public enum BackpackId {
        B_No1,
        B_No2,
    }

    private static GunMgr instance;
    public static GunMgr Instance {
        get { return instance ?? (instance = new GunMgr()); }
    }

    private StorageGunModel Model {
        get { return LocalStorageMgr.Instance.GetLocalData<StorageGunModel>(GoodsFactory.Types.TFire_Gun); }
    }

    public BackpackId m_curEquipBag {
        get { return (BackpackId)(int)Model.curUseBackpack; }
    }

    public GunData GetGunById(int weaponId) {
        GunData gun = new GunData();
        gun.Init(weaponId);
        return gun;
    }

    public List<GunData> GetEquipGunByLimit(LevelType type) {
        return EquipPack();
    }

    public GunData GetEquipWeaponByIndex(int index) {
        return EquipPack()[index];
    }

    // The guns of the backpack in use, by slot.
    private List<GunData> EquipPack() {
        StorageBackpackData backpack;
        Model.IsExist((int)m_curEquipBag, out backpack);
        List<StorageBackpackData.Create> slots = new List<StorageBackpackData.Create>(backpack.Backpack);
        slots.Sort((x, y) => ((int)x.Id).CompareTo((int)y.Id));
        return slots.ConvertAll(slot => GetGunById(slot.Value));
    }

    // Weapon Master and Escape give their own guns, so the backpack cannot be switched there.
    public bool isSwitchBackpack(LevelType type) {
        return type != LevelType.Level_Weapon_Master && type != LevelType.Level_Escape_Type;
    }

    // The first backpack is always open; the second once the save data marks it added.
    public bool isDdeblockingBackpack(BackpackId id, out string desc) {
        bool open = id == BackpackId.B_No1 || Model.isArchive;
        desc = open ? string.Empty : "背包未解锁";
        return open;
    }

    public bool ReplaceBackpack(BackpackId id) {
        string desc;
        if (id == m_curEquipBag || !isDdeblockingBackpack(id, out desc)) {
            return false;
        }
        Model.SetUseBackpack((int)id);
        return true;
    }
}
