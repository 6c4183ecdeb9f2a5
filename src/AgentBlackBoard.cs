// Stand-in for the agent's blackboard: what its sensors, planner and actions share (sight and weapon
// ranges, desires, target, Health) and the handler its actions go through.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AgentBlackBoard
{
    /// <summary>
    /// Starts at 100, as does BaseSetup.MaxHealth; Agent.IsAlive holds while Health is above 0.
    /// </summary>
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
    public List<Vector3> PatrolPoint = new List<Vector3>();
    public List<int> StayPoints = new List<int>();

    /// <summary>
    /// Agent.TakeDamage sends its injury and death actions through this event.
    /// </summary>
    public event Action<AgentAction> ActionHandler;

    public void ActionAdd(AgentAction action)
    {
        // With no subscriber the action is dropped.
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
    public List<GunData> defaultWeapons = new List<GunData>();
    /// <summary>
    /// One RoleAttr per model id, kept for the life of the program.
    /// </summary>
    static readonly Dictionary<int, RoleAttr> roles = new Dictionary<int, RoleAttr>();

    // The model's role from the role table, made once and shared: Clone it before changing it.
    public static RoleAttr Create(int modelId, bool isPlayer)
    {
        RoleAttr role;
        // The first call for an id makes the role and takes EAttr from the Role table when the id
        // is there; otherwise the new EnemyAttr stays. Every later call returns that same
        // instance.
        if (!roles.TryGetValue(modelId, out role))
        {
            roles[modelId] = role = new RoleAttr();
            EnemyAttr attr;
            if (DataCenter.Instance.RoleDB.TryGetValue(modelId, out attr)) role.EAttr = attr;
        }
        return role;
    }

    public object Clone()
    {
        // MemberwiseClone copies fields shallowly, so EAttr and the weapon list get their own
        // copies next; the GunData entries and PAttr stay shared with the original.
        RoleAttr role = (RoleAttr)MemberwiseClone();
        role.EAttr = (EnemyAttr)EAttr.Clone();
        role.defaultWeapons = new List<GunData>(defaultWeapons);
        return role;
    }
    public PlayerAttr PAttr;
}

[Serializable]
public class EnemyAttr
{
    public float attack;
    public int id, boss;
    public float hp;
    public string name, pic;

    /// <summary>
    /// Holds only numbers and strings, so the shallow copy stands on its own.
    /// </summary>
    public object Clone() { return MemberwiseClone(); }
}

[Serializable]
public class BaseSetup
{
    public float MaxHealth = 100, disappearTime;
}
