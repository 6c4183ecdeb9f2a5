/*
 * Explodes when its parent agent dies: Start finds the owning Agent, subscribes to its actions and
 * takes BaseDamage from the model's attack when model data exists; a Death action then calls
 * ApplyDamage.
 */
using UnityEngine;

public class SuicideExplosion : ExplosionImpulse
{
    private Agent Owner = null;
	// Use this for initialization
	void Start ()
	{
	    Owner = GetComponentInParent<Agent>();
	    Owner.BlackBoard.ActionHandler += HandleAction;
	    oDamage = DamageWayType.Explosion;
		this.Agent = Owner;
		if(Owner.BlackBoard.ModelData != null)
		{
			BaseDamage = Owner.BlackBoard.ModelData.EAttr.attack;
		}
		WeaponID = 0;
		WeaponType = 0;
		ImpulseRate = 1.0f;
	}

    public void HandleAction(AgentAction a)
	{
        if( a.Type == AgentActionFactory.Type.Death )
    	{
			ApplyDamage();
    	}
	}
}
