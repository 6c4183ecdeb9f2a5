/*
 * Flame damage is dealt through an ExplosionImpulse cone on the same object when the projectile is
 * initialised, not per frame. ProjectileInit places the object, copies the gun's fire power,
 * owner, buff and weapon onto the cone, then fires it at most once per FireInterval, tracked by
 * lastTime. IsFinished ends the flame when the owner is missing or dead, its weapon is busy, the
 * trigger is released, or the object is inactive.
 */
using UnityEngine;

public class ProjectileFlame : Projectile
{
    private Agent Owner = null;
	private ExplosionImpulse cone = null;
    private float lastTime = 0;
    
    public override void ProjectileInit(Vector3 pos, Vector3 dir, Projectile.InitSettings inSettings)
	{

        gameObject.SetActive(true);
    	transform.position = pos;
        transform.forward = dir;
        this.Settings = inSettings;
        this.BuffID = inSettings.BuffId;
        this.Owner = inSettings.agent;
		// The cone is found on the first init; its damage, owner, buff and weapon follow each
		// init, so a pooled flame reused by another agent or gun deals that gun's damage.
		if (cone == null)
		{
			cone = GetComponent<ExplosionImpulse>();
		}
		cone.BaseDamage = inSettings.gunData.curAttr.firePower;
		cone.Agent = Owner;
		cone.BuffID = BuffID;
		cone.WeaponID = WeaponID;
		cone.WeaponType = inSettings.gunData.WeaponConfig.weaponType;
        
        {
            // lastTime starts at 0 and changes only when damage is applied, so repeated inits
            // within one FireInterval (e.g. 0.1 s) add no extra damage.
            if (Time.timeSinceLevelLoad - lastTime > Settings.gunData.FireInterval)
            {
                
                cone.ApplyDamage();
                lastTime = Time.timeSinceLevelLoad;
                
            }
        }
    }

    public override void ProjectileUpdate()
    {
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
        
        return result;
    }
}
