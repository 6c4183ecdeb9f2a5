/// <summary>One gun: its current attributes, its weapon config and the seconds between shots.</summary>
public class GunData
{
    public GunAttr curAttr = new GunAttr();
    public WeaponConfig WeaponConfig = new WeaponConfig();
    public float FireInterval;
    public int WeaponID, Level, AmmoInClip, MaxAmmoInClip;

    // An enemy's gun: the weapon and its level.
    public void EnemyInit(int weaponId, int level)
    {
        WeaponID = weaponId;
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
    public float reloadTime, reloadSize, reloadSpeed, diffuseRatio, firePower, fireInterval;
}
