/*
 * Holds an agent's world state as one property slot per PropertyKey, indexed by the key's integer
 * value.
 */
using System;

public enum PropertyKey
{
    SeeEnemy, LookingAtTarget, AheadOfEnemy, EnemyLookingAtMe, InWeaponRange, InPatrolRange, InMeleeRange,
    LossTarget, RotateShoot, FightBack, Wait, WaitTime,
}

/// <summary>One world-state property: a bool or a float.</summary>
public class WorldStateProp
{
    public object Value;

    public bool GetBool()
    {
        // Returns false when the slot is unset or holds a float, so reading a float key as a bool
        // gives false.
        return Value is bool && (bool)Value;
    }
}

/// <summary>The agent's world state: one property per PropertyKey.</summary>
public class WorldState
{
    /// <summary>
    /// Sized from the enum's member count, so each key gets a slot as long as the keys number from
    /// 0 with no gaps.
    /// </summary>
    readonly WorldStateProp[] props = new WorldStateProp[Enum.GetValues(typeof(PropertyKey)).Length];

    public WorldState()
    {
        for (int i = 0; i < props.Length; i++) props[i] = new WorldStateProp();
    }

    public WorldStateProp GetProperty(PropertyKey key)
    {
        return props[(int)key];
    }

    public void SetProperty(PropertyKey key, bool value)
    {
        props[(int)key].Value = value;
    }

    public void SetProperty(PropertyKey key, float value)
    {
        props[(int)key].Value = value;
    }
}
