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
}

[Serializable]
public class EnemyAttr
{
    public float attack;
}
