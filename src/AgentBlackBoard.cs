// Stand-in for the agent's blackboard: what its sensors, planner and actions share (sight and weapon
// ranges, desires, target, Health) and the handler its actions go through.
using System;
using UnityEngine;

[Serializable]
public class AgentBlackBoard
{
    public float Health = 100;
    public float SightRange = 20, SightFov = 60, WeaponRange = 15, MeleeRange = 2, LockTargetTime = 5;
    public bool Stop;
    public Agent VisibleTarget;
    public Vector3 VisibleTargetPosition;
    public float DistanceToTarget;
    public Desires Desires = new Desires();
    public GoapSetup GoapSetup = new GoapSetup();
    public RoleAttr ModelData;
    public Agent Owner, DangerousEnemy;
    public GunData GunData, TempGunData;
    public float ReloadEndTime;
    public bool bRealiving;
    public BaseSetup BaseSetup = new BaseSetup();
    public System.Collections.Generic.List<Vector3> PatrolPoint = new System.Collections.Generic.List<Vector3>();
    public System.Collections.Generic.List<int> StayPoints = new System.Collections.Generic.List<int>();

    public event Action<AgentAction> ActionHandler;

    public void ActionAdd(AgentAction action)
    {
        if (ActionHandler != null) ActionHandler(action);
    }
}

[Serializable]
public class Desires
{
    public Quaternion Rotation = Quaternion.identity;
    public bool WeaponTriggerOn;
    public int Gadget;
}

[Serializable]
public class GoapSetup
{
    public float ChangeTargetDelay = 1;
}

/// <summary>A role's attributes.</summary>
[Serializable]
public class RoleAttr
{
    public EnemyAttr EAttr = new EnemyAttr();
    public PlayerAttr PAttr;
}

[Serializable]
public class EnemyAttr
{
    public float attack;
    public int id, boss;
    public float hp;
    public string name, pic;
}

[Serializable]
public class BaseSetup
{
    public float MaxHealth = 100;
}
