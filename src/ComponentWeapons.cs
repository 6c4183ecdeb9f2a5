// Stand-in for the agent's weapon component: its current weapon, busy while it reloads or switches.
using System.Collections.Generic;
using UnityEngine;

public class ComponentWeapons : MonoBehaviour
{
    public WeaponBase CurrentWeapon = new WeaponBase();

    public WeaponBase GetCurrentWeapon() { return CurrentWeapon; }

    public Transform hand;
    public List<WeaponBase> Weapons = new List<WeaponBase>();

    // The weapon of that id becomes the current one.
    public void SwitchWeapons(int weaponId)
    {
        CurrentWeapon = Weapons.Find(w => w.WeaponData.WeaponID == weaponId);
    }

    public bool CanChangeWeapon() { return !CurrentWeapon.IsBusy(); }
}

[System.Serializable]
public class WeaponBase
{
    public bool Busy;

    public bool IsBusy() { return Busy; }

    public GunData WeaponData;

    // The damage of each shot, which the gun's projectiles deal.
    public void SetDamage(float damage)
    {
        WeaponData.curAttr.firePower = damage;
    }
}
