/*
 * Per-frame enemy sight sensor for an NPC. Each update clears the owner's perception flags and
 * re-fetches one enemy: the level's current owner agent, or else the local player's agent. It then
 * tests range, view cone and line of sight, and writes the results into world-state properties and
 * blackboard fields. Changes between seeing and losing the enemy are stored as EnemySee and
 * EnemyLost facts in the owner's memory through SendSeeEvent and SendLostEvent. While the
 * blackboard's Stop flag is set, sensing is skipped and the owner gets a new random wait instead.
 */
using UnityEngine;

public class SensorEyesAI : SensorBase
{
	public float fieldOfView = 120.0f;
    private Agent enemy = null;
    /// <summary>
    /// Set on the first occluded frame so that frame still reports a sighting. While occlusion
    /// lasts it is overwritten with the level enemy target's liveness, and it is cleared whenever
    /// the owner is stopped.
    /// </summary>
    bool  isSeeEnemy = false; // 是否看到过敌人

    public SensorEyesAI(Agent agent)
        : base(agent)
    {
        this.fieldOfView = 120.0f;

        // Starts the owner waiting for a random 0 to 1 seconds, the same state the Stop branch of
        // Update restores.
        Owner.BlackBoard.VisibleTarget = null;
        Owner.WorldState.SetProperty(PropertyKey.WaitTime, Random.Range(0.0f, 1.0f));
        this.Owner.WorldState.SetProperty(PropertyKey.Wait, true);
    }

    public override void Over()
    {
    }

    public override void Reset()
    {
        // Update calls this first on every frame the owner is not stopped, so each flag below
        // describes only the current frame.
        Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, false);
        Owner.WorldState.SetProperty(PropertyKey.LookingAtTarget, false);
        Owner.WorldState.SetProperty(PropertyKey.AheadOfEnemy, false);
        Owner.WorldState.SetProperty(PropertyKey.EnemyLookingAtMe, false);
        Owner.WorldState.SetProperty(PropertyKey.InWeaponRange, false);
        Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, false);
        Owner.WorldState.SetProperty(PropertyKey.InMeleeRange, false);

        Owner.BlackBoard.VisibleTarget = null;

        // The enemy is chosen again on every reset. It falls back to the local player's agent when
        // the level returns no current owner.
        enemy = LevelSys.Instance.GetCurOwner();
        if (enemy == null)
        {
            enemy = Player.LocalInstance.Owner;
        }
    }

    public override void Update()
    {
        if (!Owner.BlackBoard.Stop)
        {
            Reset();

            if (enemy != null && enemy.IsAlive)
            {
                // Facing comes from the desired rotation on the blackboard rather than the
                // transform, so the view cone follows the direction the owner is turning toward.
                Vector3 forward = Owner.BlackBoard.Desires.Rotation * Vector3.forward;

                Vector3 origin = Owner.TransformEye.position;

                Vector3 dir = enemy.TransformTarget.position - origin;
           
                float dist = dir.magnitude;

                // Written before any early return, so the distance stays current even on frames
                // where the enemy is reported lost.
                Owner.BlackBoard.DistanceToTarget = dist;

                dir.Normalize();

                // if the NPC can't sense the target.
                if (dist > Owner.BlackBoard.SightRange || Vector3.Angle(forward, dir) > Owner.BlackBoard.SightFov)
                {
                    // SightFov is compared with the angle off the forward axis, so it acts as a
                    // half-angle: a SightFov of 60 gives a 120 degree cone. When the level has an
                    // enemy target, this rejection is skipped and the enemy is treated as sensed
                    // even outside range or cone.
                    if (LevelSys.Instance.GetEnemysTarget() == null)
                    {
                        SendLostEvent(enemy);

                        Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, true);
                        
                        return;
                    }
                }
                
                Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, false);
                
                // Weapon and melee ranges are tested independently, so a distance below both
                // limits sets both flags.
                if (dist < Owner.BlackBoard.WeaponRange)
                {
                    Owner.WorldState.SetProperty(PropertyKey.InWeaponRange, true);
                }

                if (dist < Owner.BlackBoard.MeleeRange)
                {
                    Owner.WorldState.SetProperty(PropertyKey.InMeleeRange, true);
                }
                
                dir.Normalize();

                // Casts from the eye toward the target's aim point and stops at the target's
                // distance. Any hit on CheckLostMask means something blocks the view.
                int hitCount = Physics.RaycastNonAlloc(origin, dir, UnGfx.rayHits, dist, ObjectLayerMask.CheckLostMask, 
                    QueryTriggerInteraction.Ignore);

                // 被遮挡
                if (hitCount > 0)
                {
                    // On the first occluded frame the enemy is still reported as seen and its
                    // position stored, and the method returns there.
                    if (!isSeeEnemy)
                    {
                        Owner.BlackBoard.VisibleTargetPosition = enemy.transform.position;
                        SendSeeEvent(enemy);
                        isSeeEnemy = true;
                        return;
                    }

                    // If the level's enemy target is dead, isSeeEnemy turns false, so the next
                    // occluded frame reports a sighting again.
                    if (LevelSys.Instance != null && LevelSys.Instance.GetEnemysTarget() != null)
                    {
                        isSeeEnemy = LevelSys.Instance.GetEnemysTarget().IsAlive;
                    }

                    Owner.BlackBoard.VisibleTargetPosition = enemy.transform.position;
               
                    // While occluded, the enemy stays the VisibleTarget at its current position,
                    // but InWeaponRange is forced false even if the distance test set it.
                    SendLostEvent(enemy);
               
                    Owner.BlackBoard.VisibleTarget = enemy;
               
                    Owner.WorldState.SetProperty(PropertyKey.InWeaponRange, false);
               
                    return;
                }

                SendSeeEvent(enemy);

                // SendSeeEvent has just set SeeEnemy to true, so this reads that flag back.
                if (Owner.WorldState.GetProperty(PropertyKey.SeeEnemy).GetBool())
                {
                    Owner.BlackBoard.VisibleTarget = enemy;

                    // True when the owner's desired facing is within 10 degrees of the direction
                    // to the enemy.
                    if (Vector3.Angle(forward, dir) < 10.0f)
                    {
                        Owner.WorldState.SetProperty(PropertyKey.LookingAtTarget, true);
                    }

                    // True when the enemy's facing is within 10 degrees of the direction back to
                    // the owner.
                    if (Vector3.Angle(enemy.Forward, -dir) < 10.0f)
                    {
                        Owner.WorldState.SetProperty(PropertyKey.EnemyLookingAtMe, true);
                    }

                    // Vector3.Angle returns 0 to 180, so this holds when the enemy faces within 45
                    // degrees of the owner. For example, an enemy turned 30 degrees away from the
                    // owner gives 150.
                    float animle = Vector3.Angle(dir, enemy.Forward);

                    if (animle > 135 && animle < 225)
                    {
                        Owner.WorldState.SetProperty(PropertyKey.AheadOfEnemy, true);
                    }
                }
            }
        }
        else
        {
            // While stopped, the sighting memory is cleared and a fresh random 0 to 1 second wait
            // is set. The perception flags keep their last values.
            isSeeEnemy = false;
            Owner.WorldState.SetProperty(PropertyKey.Wait, true);
            Owner.WorldState.SetProperty(PropertyKey.WaitTime, Random.Range(0.0f, 1.0f)); // 随机时间
        }
    }

    void SendLostEvent(Agent target)
    {
        // Acts only while an EnemySee fact exists, so one lost fact is produced per change from
        // seen to lost. That fact lasts 180 and takes effect after a random delay of 0.2 to 0.6.
        if (Owner.Memory.GetFact(EventTypes.EnemySee) != null)
        {
            Owner.Memory.RemoveFact(EventTypes.EnemySee);

            Fact f = FactFactory.Create(EventTypes.EnemyLost);
            f.Agent = target;
            f.Position = target.Position;
            f.LiveTime = 180.0f;
            f.Delay = Random.Range(0.2f, 0.6f);
        
            Owner.AddFactToMemory(f);
        }
    }

    void SendSeeEvent(Agent target)
    {
        // Swaps any EnemyLost fact for an immediate EnemySee fact lasting 100, holding the
        // target's current position.
        Owner.Memory.RemoveFact(EventTypes.EnemyLost);

        Fact f = FactFactory.Create(EventTypes.EnemySee);

        f.Position = target.Position;
        f.Delay = 0;
        f.LiveTime = 100.0f;
        f.Agent = target;

        Owner.AddFactToMemory(f);

        Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, true);
    }
}
