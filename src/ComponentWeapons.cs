// Stand-in for the agent's weapon component: its current weapon, busy while it reloads or switches.
using UnityEngine;

public class ComponentWeapons : MonoBehaviour
{
    public WeaponBase CurrentWeapon = new WeaponBase();

    public WeaponBase GetCurrentWeapon() { return CurrentWeapon; }

    public Transform hand;

    public bool CanChangeWeapon() { return !CurrentWeapon.IsBusy(); }
}

[System.Serializable]
public class WeaponBase
{
    public bool Busy;

    public bool IsBusy() { return Busy; }

    public GunData WeaponData;
}
