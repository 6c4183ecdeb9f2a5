using UnityEngine;

public enum ProjectileType { Plasma, Flame, Laser }

/// <summary>A shot in flight: ProjectileManager inits, updates and pools it; subclasses do the hitting.</summary>
public abstract class Projectile : MonoBehaviour
{
    /// <summary>Who shoots, with which gun and buff, and the transform the shot passes through.</summary>
    public struct InitSettings
    {
        public Agent agent;
        public GunData gunData;
        public int BuffId;
        public Transform ignoreTransform;
    }

    public ProjectileType Type;
    public InitSettings Settings;
    public int BuffID, WeaponID;
    public Vector3 HitPosition;
    public bool RicochetThisHit, SpawnHitEffects;

    public Agent Agent { get { return Settings.agent; } }
    public float Damage { get { return Settings.gunData.curAttr.firePower; } }

    public abstract void ProjectileInit(Vector3 pos, Vector3 dir, InitSettings inSettings);
    public abstract void ProjectileUpdate();
    public abstract bool IsFinished();

    // A hit counts on a living agent that is not the shooter's friend.
    public bool ValidateHitAgainstEnemy(HitZone hz)
    {
        return hz.HitZoneOwner.IsAlive && !hz.HitZoneOwner.IsFriend(Agent);
    }

    public void PlayHitSound(int layer)
    {
        ProjectileManager.Instance.PlayHitSound(layer, HitPosition, Type);
    }

    // Drops the shot's settings and hit state before it goes back to the pool.
    public virtual void Clear()
    {
        Settings = new InitSettings();
        HitPosition = Vector3.zero;
        RicochetThisHit = SpawnHitEffects = false;
    }
}
