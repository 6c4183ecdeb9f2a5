/*
 * Sight sensor for an NPC that picks its own target from the hero and the zone's enemy list. Every
 * frame, Update advances the lock timer, clears the perception flags and asks FindClosestEnemy for
 * a target. It then runs range, cone and raycast tests and writes world-state properties and
 * blackboard fields. FindClosestEnemy prefers whoever injured the owner, keeps a live target until
 * LockTargetTime runs out, and only then rescans with EnmeyInMySight. SendSeeEvent and
 * SendLostEvent swap EnemySee and EnemyLost facts in memory and toggle LossTarget and RotateShoot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SensorEyesMaster : SensorBase
{
	public float fieldOfView = 120.0f;
    private Agent enemy = null;
  
    /// <summary>
    /// Time.time of the last rescan; FindClosestEnemy keeps rescans at least
    /// GoapSetup.ChangeTargetDelay apart.
    /// </summary>
    private float lastGuardTime = 0.0f;

    /// <summary>
    /// Target last handled on an occluded frame. Together with bFirst it lets the first occluded
    /// frame for a newly chosen target still count as a sighting.
    /// </summary>
    Agent curTarget = null;


    bool bFirst = true;
    /// <summary>
    /// Seconds since the current target lock began. Update adds deltaTime every frame, and
    /// FindClosestEnemy zeroes it once it reaches ChangeTime.
    /// </summary>
    float NowTime = 0;
    float ChangeTime = 100.0f;
    public SensorEyesMaster(Agent agent)
        : base(agent)
    {
        this.fieldOfView = 120.0f;

        Owner.BlackBoard.VisibleTarget = null;
        // A target stays locked for LockTargetTime; Update advances NowTime.
        ChangeTime = Owner.BlackBoard.LockTargetTime;
    }

    /// <summary>
    /// Update calls this at the start of every frame, so each flag, including LossTarget and
    /// RotateShoot, describes only the current frame.
    /// </summary>
    public override void Reset()
    {
        Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, false);
        Owner.WorldState.SetProperty(PropertyKey.LookingAtTarget, false);
        Owner.WorldState.SetProperty(PropertyKey.AheadOfEnemy, false);
        Owner.WorldState.SetProperty(PropertyKey.EnemyLookingAtMe, false);
        Owner.WorldState.SetProperty(PropertyKey.InWeaponRange, false);
        Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, false);
        Owner.WorldState.SetProperty(PropertyKey.InMeleeRange, false);
        Owner.WorldState.SetProperty(PropertyKey.LossTarget, false);
        Owner.WorldState.SetProperty(PropertyKey.RotateShoot, false);

        Owner.BlackBoard.VisibleTarget = null;
    }

	// Update is called once per frame.
    public override void Update()
    {
        // Advanced before FindClosestEnemy runs, so the lock check sees this frame's time. Sensing
        // here does not depend on the blackboard's Stop flag.
        NowTime += Time.deltaTime;
        Reset();

        // May return the same enemy, an attacker, a rescanned agent, or a null or dead agent when
        // nothing is chosen.
        enemy = FindClosestEnemy();

        if (enemy != null && enemy.IsAlive)
        {
            Vector3 forward = Owner.BlackBoard.Desires.Rotation * Vector3.forward;

            Vector3 origin = Owner.TransformEye.position;

            Vector3 dir = enemy.TransformTarget.position - origin;

            float dist = dir.magnitude;
            
            Owner.BlackBoard.DistanceToTarget = dist;
            
            dir.Normalize();

            // if the NPC can't sense the target.
            if (dist > Owner.BlackBoard.SightRange || Vector3.Angle(forward, dir) > Owner.BlackBoard.SightFov)
            {
                // With no level-wide enemy target, an enemy beyond SightRange or outside the
                // SightFov half-angle is reported lost at its current position and the owner
                // patrols. With one, the checks below still run.
                if (LevelSys.Instance.GetEnemysTarget() == null)
                {
                    Owner.BlackBoard.VisibleTargetPosition = enemy.transform.position;
                    SendLostEvent(enemy); 
                    Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, true);
                    return;
                }
            }

            Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, false);

            // Weapon and melee ranges are tested independently, so a distance below both limits
            // sets both flags.
            if (dist < Owner.BlackBoard.WeaponRange)
            {
                Owner.WorldState.SetProperty(PropertyKey.InWeaponRange,true);
                
            }

            if (dist < Owner.BlackBoard.MeleeRange)
            {
                Owner.WorldState.SetProperty(PropertyKey.InMeleeRange, true);
            }

            // Any hit on CheckLostMask between the eye and the target's aim point means the view
            // is blocked.
            int hitCount = Physics.RaycastNonAlloc(origin, dir, UnGfx.rayHits, dist, ObjectLayerMask.CheckLostMask, 
                QueryTriggerInteraction.Ignore);

            // Occlusion is handled only when the level has no enemy target; otherwise an occluded
            // enemy falls through and is reported as seen.
            if (hitCount > 0 && LevelSys.Instance.GetEnemysTarget() == null)
            {
                // The first occluded frame of this sensor, or of a target different from
                // curTarget, still sends a sighting and records the target. Later occluded frames
                // for the same target report it lost.
                if (bFirst || curTarget!= enemy)
                {
                    Owner.BlackBoard.VisibleTargetPosition = enemy.transform.position;
                    SendSeeEvent(enemy);
                    bFirst = false;
                    curTarget = enemy;
                    return;
                }
                Owner.BlackBoard.VisibleTargetPosition = enemy.transform.position;
                SendLostEvent(enemy);
                
                // The occluded enemy stays the VisibleTarget, but weapon range is withdrawn and
                // patrol is set.
                Owner.BlackBoard.VisibleTarget = enemy;
                
                Owner.WorldState.SetProperty(PropertyKey.InWeaponRange,false);
                Owner.WorldState.SetProperty(PropertyKey.InPatrolRange,true);
                return;
            }

            dir.Normalize();

            SendSeeEvent(enemy);
            // SendSeeEvent has just set SeeEnemy to true, so this reads that flag back.
            if (Owner.WorldState.GetProperty(PropertyKey.SeeEnemy).GetBool())
            {
				Owner.BlackBoard.VisibleTarget = enemy;
                Owner.BlackBoard.VisibleTargetPosition = enemy.transform.position;

                // LookingAtTarget and EnemyLookingAtMe each need alignment within 10 degrees,
                // measured from the owner's desired facing and from the enemy's facing
                // respectively.
                if (Vector3.Angle(forward, dir) < 10.0f)
                {
                    Owner.WorldState.SetProperty(PropertyKey.LookingAtTarget, true);
                }

                if (Vector3.Angle(enemy.Forward, -dir) < 10.0f)
                {
                    Owner.WorldState.SetProperty(PropertyKey.EnemyLookingAtMe, true);
                }

                // Vector3.Angle returns 0 to 180, so this holds when the enemy faces within 45
                // degrees of the owner.
                float animle =Vector3.Angle(dir, enemy.Forward);

                if (animle > 135 && animle < 225)
                {
                    Owner.WorldState.SetProperty(PropertyKey.AheadOfEnemy, true);
                }
            }
        }
        else
        {
            // No living target: the owner patrols and LossTarget is raised.
            Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, true);
            Owner.WorldState.SetProperty(PropertyKey.LossTarget, true);
        }
    }

    void SendLostEvent(Agent target)
    {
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
        
        // LossTarget is raised on every call, even when no EnemySee fact was there to replace.
        Owner.WorldState.SetProperty(PropertyKey.LossTarget, true);
    }

    void SendSeeEvent(Agent target)
    {
        Owner.Memory.RemoveFact(EventTypes.EnemyLost);

        Fact f = FactFactory.Create(EventTypes.EnemySee);

        f.Position = target.Position;
        f.Delay = 0;
        f.LiveTime = 100.0f;
        f.Agent = target;

        Owner.AddFactToMemory(f);

        Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, true);
        // A sighting also clears LossTarget and requests RotateShoot for this frame.
        Owner.WorldState.SetProperty(PropertyKey.LossTarget, false);
        Owner.WorldState.SetProperty(PropertyKey.RotateShoot, true);
    }

    // Helper method to find the closest enemy agent.
    private Agent FindClosestEnemy()
    {
        // Starts from the previous enemy, which is returned unchanged when no rule below picks
        // another.
        Agent tgt = enemy; //目标

        bool fightBack = Owner.WorldState.GetProperty(PropertyKey.FightBack).GetBool();
        Fact fact = Owner.Memory.GetValidFact(EventTypes.EnemyInjuredMe);
        // Retaliation overrides both the lock and the rescan delay. With FightBack set and a valid
        // EnemyInjuredMe fact, the attacker is returned and NowTime keeps counting.
        if (fightBack && fact != null)
        {
            tgt = fact.Agent;
            return tgt;
        }

        // A live target stays locked while NowTime is below ChangeTime, which is loaded from
        // LockTargetTime.
        if (enemy != null && enemy.IsAlive && NowTime < ChangeTime)
        {
            tgt = enemy;
            return tgt;
        }

        // The lock has expired, so its timer restarts whether or not a rescan follows.
        NowTime = 0;

        float dt = Time.time - lastGuardTime; //上一次寻找目标的时间
        bool bNeedCheckSight = false; // 是否需要检查视野
        // Update clears SeeEnemy in Reset before calling this, so on that path only
        // ChangeTargetDelay gates the rescan.
        if (dt >= Owner.BlackBoard.GoapSetup.ChangeTargetDelay // 经过了更新时间
            && !Owner.WorldState.GetProperty(PropertyKey.SeeEnemy).GetBool()) //看不到对手，那么更新
        {
            List<Agent> l = GameZone.Instance.Enemies;

            float md = float.MaxValue;

            lastGuardTime = Time.time;

            // A living hero is the starting pick, and its squared distance is the bar other agents
            // must beat.
            Agent hero = LevelSys.Instance.GetHero();
            if (hero.IsAlive)
            {
                md = (Owner.Position - hero.Position).sqrMagnitude;
                tgt = hero;
                if(EnmeyInMySight(hero))
                {
                    bNeedCheckSight = true;
                }
            }
            // A pick that passes EnmeyInMySight always beats one that fails it. Once the pick is
            // visible, a closer visible agent replaces it only if its squared distance is under
            // half the current one. With the pick at 10 units (100), an agent at 7 units (49)
            // replaces it, but one at 8 units (64) does not. Before any visible pick, the closest
            // agent wins, and a farther agent that is visible can still replace a closer unseen
            // pick.
            for (int i = 0; i < l.Count; i++)
            {
                Agent a = l[i];
                // Skips dead agents and the owner itself; no friend or foe test is made here.
                if (a.IsAlive && a != Owner)
                {
                    Vector3 toEnemy = Owner.Position - a.Position;

                    if (toEnemy.sqrMagnitude < md)
                    {
                        if(EnmeyInMySight(a))
                        {
                            if(bNeedCheckSight && toEnemy.sqrMagnitude < md/2)
                            {
                                tgt = l[i];
                                md = toEnemy.sqrMagnitude;
                                bNeedCheckSight = true; 
                            }
                            else if(!bNeedCheckSight)
                            {
                                tgt = l[i];
                                md = toEnemy.sqrMagnitude;
                                bNeedCheckSight = true; 
                            }
                        }
                        else if(!bNeedCheckSight)
                        {
                            bNeedCheckSight = false;
                            tgt = l[i];
                            md = toEnemy.sqrMagnitude;
                        }
                    }
                    else if(!bNeedCheckSight)
                    {
                        if(EnmeyInMySight(a))
                        {
                            bNeedCheckSight =true;
                            tgt = l[i];
                            md = toEnemy.sqrMagnitude;
                        }
                    }
                }
            }
        }

        return tgt;

    }

    /// <summary>
    /// Uses the same range and half-angle cone test as Update, ignored when the level has an enemy
    /// target, followed by the same occlusion raycast. Returns true only if nothing on
    /// CheckLostMask lies on the line.
    /// </summary>
    public bool EnmeyInMySight(Agent enemy)
    {

        Vector3 origin = Owner.TransformEye.position;

        Vector3 dir = enemy.TransformTarget.position - origin;

        float dist = dir.magnitude;

        Vector3 forward = Owner.BlackBoard.Desires.Rotation * Vector3.forward;

        if (dist > Owner.BlackBoard.SightRange || Vector3.Angle(forward, dir) > Owner.BlackBoard.SightFov)
        {
            if (LevelSys.Instance.GetEnemysTarget() == null)
            {
                return false;
            }
        }
        
        int hitCount = Physics.RaycastNonAlloc(origin, dir, UnGfx.rayHits, dist, ObjectLayerMask.CheckLostMask,
                QueryTriggerInteraction.Ignore);
        if (hitCount > 0)
        {
           return false;
        }
        return true;
    }

    #region implemented abstract members of SensorBase

    public override void Over()
    {
        
    }

    #endregion
}
