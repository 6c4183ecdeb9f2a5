/// <summary>One gun: its current attributes, its weapon config and the seconds between shots.</summary>
public class GunData
{
    public GunAttr curAttr = new GunAttr();
    public WeaponConfig WeaponConfig = new WeaponConfig();
    public float FireInterval;
    public int WeaponID, Level, AmmoInClip, MaxAmmoInClip;

    // The gun of the weapon table's row: its config, attributes and a full clip.
    public void Init(int weaponId)
    {
        WeaponID = weaponId;
        WeaponConfig = DataCenter.Instance.WeaponDB[weaponId];
        curAttr.magazineSize = WeaponConfig.magazineSize;
        curAttr.reloadSpeed = WeaponConfig.reloadSpeed;
        curAttr.diffuseRatio = WeaponConfig.diffuseRatio;
        curAttr.firePower = WeaponConfig.firePower;
        curAttr.shootingRange = WeaponConfig.shootingRange;
        FireInterval = WeaponConfig.fireInterval;
        AmmoInClip = MaxAmmoInClip = WeaponConfig.magazineSize;
    }

    // An enemy's gun: the weapon and its level.
    public void EnemyInit(int weaponId, int level)
    {
        Init(weaponId);
        Level = level;
    }
}

public class GunAttr
{
    public float firePower, shootingRange;
    public int magazineSize;
    public float reloadSpeed, diffuseRatio;
}

public class WeaponConfig
{
    public int weaponType;
    public int id, magazineSize;
    public string weaponName, weaponPic;
    public float reloadTime, reloadSize, reloadSpeed, diffuseRatio, firePower, fireInterval, shootingRange;
}
