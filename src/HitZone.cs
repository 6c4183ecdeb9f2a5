using UnityEngine;

/// <summary>A collider part of an agent's body; a projectile hitting it hurts the agent.</summary>
public class HitZone : MonoBehaviour
{
    public Agent HitZoneOwner { get { return GetComponentInParent<Agent>(); } }

    public void OnProjectileHit(Projectile projectile)
    {
        HitZoneOwner.TakeDamage(projectile.Agent, projectile.Damage);
    }
}
