using UnityEngine;

public enum DamageWayType { Explosion }

/// <summary>
/// Deals BaseDamage to the living agents of the other team within Radius of it and within Angle
/// degrees around its forward direction.
/// </summary>
public class ExplosionImpulse : MonoBehaviour
{
    public float BaseDamage, Radius = 5, Angle = 360, ImpulseRate = 1;
    public Agent Agent;
    public int BuffID, WeaponID, WeaponType;
    public DamageWayType oDamage;

    public void ApplyDamage()
    {
        foreach (Agent a in FindObjectsOfType<Agent>())
        {
            Vector3 dir = a.Position - transform.position;
            if (a != Agent && a.IsAlive && !a.IsFriend(Agent) && dir.magnitude <= Radius && Vector3.Angle(transform.forward, dir) <= Angle / 2)
                a.TakeDamage(Agent, BaseDamage);
        }
    }
}
