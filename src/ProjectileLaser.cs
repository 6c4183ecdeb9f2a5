/*
 * A laser casts a ray on each init, damages enemy hit zones along it at most once per fire
 * interval, and sizes a LaserBeam to the distance reached. ProjectileInit picks the ray length,
 * calls PerformLineHit and eases the stored length toward its result. PerformLineHit fills the
 * shared UnGfx.rayHits buffer, so its entries hold only until the next cast into that buffer.
 * IsFinished applies the flame's owner and trigger checks and collapses the beam when it ends.
 */
using UnityEngine;
using System;

public class ProjectileLaser : Projectile
{
    private float lastTime = 0;
    private int hitLength = 100;
    private int hitSize = 0;
    private Agent Owner = null;
    
    [SerializeField]
    private LaserBeam laserBeam;

    private float length;

    public override void ProjectileInit(Vector3 pos, Vector3 dir, Projectile.InitSettings inSettings)
    {
        transform.position = pos;
        transform.forward = dir;
        
        this.Settings = inSettings;
        this.BuffID = inSettings.BuffId;
        this.Owner = inSettings.agent;
        
        // Only Good-team agents with a range above 2 override the length; any other shooter gets
        // the default 100.
        if (inSettings.gunData.curAttr.shootingRange > 2 && inSettings.agent.Team == TeamType.Good)
        {
            hitLength = (int)inSettings.gunData.curAttr.shootingRange;
        }
        else
        {
            hitLength = 100;
        }

        float getLength = PerformLineHit(pos, dir, hitLength);

        // Lerp by deltaTime covers only part of the gap per init: from length 0, a hit at 20 and
        // deltaTime 0.02 give 0.4, so the beam grows over many frames.
        length = Mathf.Lerp(length, getLength, Time.deltaTime);
        laserBeam.MaxBeamLength = length * 1.5f;
    }

    public override void ProjectileUpdate()
    {
    }

    private float PerformLineHit(Vector3 inFrom, Vector3 inDir, float inMaxDistance)
    {
        float distance = inMaxDistance;

        hitSize = Physics.RaycastNonAlloc(transform.position, inDir, UnGfx.rayHits, distance, ObjectLayerMask.ProjectileMask, QueryTriggerInteraction.Ignore);
        if (hitSize > 1)
        {
            // Only the first hitSize entries belong to this cast, so only they are sorted and
            // read.
            Array.Sort(UnGfx.rayHits, 0, hitSize, new CompareRaycastHit());
        }

        bool anyHit = false;
        // firstHit is replaced by the first enemy hit and is read only when anyHit is true.
        RaycastHit firstHit = UnGfx.rayHits[0];

        for (int i = 0; i < Mathf.Min(UnGfx.rayHits.Length, hitSize); ++i)
        {
            RaycastHit hit = UnGfx.rayHits[i];
            if (hit.transform == Settings.ignoreTransform)
            {
                continue;
            }

            HitZone hz = hit.transform.GetComponent<HitZone>();
            if (hz && hz.HitZoneOwner is AgentHuman)
            {
                if (hz.HitZoneOwner.transform == Settings.ignoreTransform)
                {
                    continue;
                }
            }

            if (hz && ValidateHitAgainstEnemy(hz))
            {
                if (!anyHit)
                {
                    firstHit = hit;
                }
                // collided with an agent
                anyHit = true;

                // Once an enemy is hit within FireInterval of the last accepted hit, the loop
                // stops, so later hits and walls are not processed and distance keeps its current
                // value.
                if (Time.timeSinceLevelLoad - lastTime > Settings.gunData.FireInterval)
				{
					lastTime = Time.timeSinceLevelLoad;
				}
				else
				{
					break;
				}

                // record hit position
                HitPosition = hit.point;

                if (hz != null)
                {
                    hz.OnProjectileHit(this);
                }

                //if we're ricocheting, skip processing the next attributes.
                if (RicochetThisHit)
                {
                    RicochetThisHit = false;
                    continue;
                }

                // check collider is trigger or not
                if (!hit.collider.isTrigger)
                {
                    // This does not break the loop, but a later enemy in the same cast fails the
                    // interval check because lastTime was just set.
                    distance = hit.distance;
                }
            }
            else if (!hz && !hit.collider.isTrigger)
            {
                // A solid collider that is no agent (a wall) stops the beam here.
                distance = hit.distance;
                break;
            }
        }

        if (anyHit)
        {
	        SpawnHitEffects = true;

		    if(SpawnHitEffects)
		    {
				PlayHitSound(firstHit.transform.gameObject.layer);
		        CombatEffectsManager.Instance.PlayHitEffect(firstHit.transform.gameObject, firstHit.point, firstHit.normal, Type, Agent != null ? Agent.IsOwner : false);
		    }
        }
        return distance;
    }

    public override bool IsFinished()
    {
        bool result = false;
        
        if(Owner == null)
        {
            result = true;
        }
        else if(!Owner.IsAlive)
        {
            result = true;
        }
        else if(Owner.WeaponComponent.GetCurrentWeapon().IsBusy())
        {
            result = true;
        }
        else if(!Owner.BlackBoard.Desires.WeaponTriggerOn)
        {
            result = true;
        }

        if(!gameObject.activeSelf)
        {
            result = true;
        }

        // Resetting length to 0 makes the next init start the Lerp from zero, so a reused laser's
        // beam regrows instead of appearing at its old length.
        if(result)
        {
            length = 0;
            laserBeam.MaxBeamLength = 0;
        }
        
        return result;
    }
}
