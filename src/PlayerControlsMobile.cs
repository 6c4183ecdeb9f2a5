// Stand-in for the hero's touch controls: each command is recorded in Commands (no hero is driven, but a
// weapon change puts the gun in the hero's hands); Fire calls its callback once the shot is recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerControlsMobile
{
    public static readonly List<string> Commands = new List<string>();

    public static void Jump(GameObject go)
    {
        Commands.Add("Jump");
    }

    public static void UseItem(GameObject go)
    {
        Commands.Add("UseItem " + go.name);
    }

    public static void OnReload(GameObject go)
    {
        Commands.Add("OnReload");
    }

    public static void OnRockerEvent(Rocker rocker)
    {
        Commands.Add("OnRockerEvent " + rocker.name + " " + rocker.isPress + " " + rocker.axis);
    }

    public static void OnChangeWeapon(GunData gun)
    {
        Commands.Add("OnChangeWeapon " + gun.WeaponID);
        Agent hero = LevelSys.Instance.GetHero();
        hero.BlackBoard.GunData = hero.WeaponComponent.CurrentWeapon.WeaponData = gun;
    }

    public static void Fire(Action onFired)
    {
        Commands.Add("Fire");
        onFired();
    }
}
