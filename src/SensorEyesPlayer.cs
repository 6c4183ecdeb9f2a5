/*
 * Proximity sensor for a player-side agent. While the owner is visible, it sets SeeEnemy true if
 * any living, non-friendly agent in the zone's enemy list is within EyeRange, and false otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class SensorEyesPlayer : SensorBase
{
	// Private Member Variables.
	private float eyeRange = 6.0f;

    /// <summary>
    /// Kept equal to eyeRange squared by the EyeRange setter, so Update can compare squared
    /// distances without a square root.
    /// </summary>
    private float sqrEyeRange = 36.0f;

	public float EyeRange 
	{ 
		set
		{
			eyeRange = value;
			sqrEyeRange = eyeRange * eyeRange;
		}
		
		get
		{
			return eyeRange;
		}
	}

	public SensorEyesPlayer(Agent agent)
        : base(agent)
    {
    }

    public override void Reset()
    {
    }

    public override void Update()
    {
		// While the owner is not visible, SeeEnemy keeps whatever value it last had.
		if (Owner.IsVisible)
		{
			if (GameZone.Instance == null)
	        {
	            Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, false);
	            return;
	        }

	        List<Agent> l = GameZone.Instance.Enemies;


	        for (int i = 0; i < l.Count;i++ )
	        {

				Agent a = l[i];

				// Only living agents hostile to the owner within eye range set SeeEnemy.
				if (a.IsAlive && !a.IsFriend(Owner))
				{
					if ((Owner.Position - a.Position).sqrMagnitude < sqrEyeRange)
					{
						// Stops at the first qualifying agent; the remaining agents are not
						// checked.
						Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, true);
						return;
					}
				}
	        }

	        Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, false);
		}
    }


	#region implemented abstract members of SensorBase

	public override void Over()
	{
		
	}

	#endregion
}
