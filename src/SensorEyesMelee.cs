/*
 * Sight sensor for a melee NPC. It picks its own target, with retaliation and a timed lock, and
 * reports range, view cone and line of sight as world-state flags and memory facts. On escape
 * levels, the first Reset fetches the drop, escape and escape-enemy components and starts a timer
 * whose callback ends escape mode. While escape mode lasts, Update runs a three-state machine that
 * steers the owner to a hiding place, to a supply package or into a fight by moving
 * VisibleTargetPosition and sending see or lost events. The jumpNext flag then decides whether
 * normal sensing runs. Over removes the pending escape timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class SensorEyesMelee : SensorBase
{
	public float fieldOfView = 120.0f;
    private Agent enemy = null;
  
    /// <summary>
    /// Time.time of the last rescan; FindClosestEnemy keeps rescans at least
    /// GoapSetup.ChangeTargetDelay apart.
    /// </summary>
    private float lastGuardTime = 0.0f;

    /// <summary>
    /// Target last handled on an occluded frame. With bFirst it lets the first occluded frame for a
    /// new target still count as a sighting.
    /// </summary>
    Agent curTarget = null;


    bool bFirst = true;
    /// <summary>
    /// Seconds since the current target lock began. Update adds deltaTime even while the owner is
    /// stopped, and FindClosestEnemy zeroes it once it reaches ChangeTime.
    /// </summary>
    float NowTime = 0;
    float ChangeTime = 100.0f;

    public SensorEyesMelee(Agent agent)
        : base(agent)
    {
        this.fieldOfView = 120.0f;

        Owner.BlackBoard.VisibleTarget = null;
        // A target stays locked for LockTargetTime seconds of NowTime.
        ChangeTime = Owner.BlackBoard.LockTargetTime;
    }

    public override void Reset()
    {
        // Runs on every frame the owner is not stopped, so flags describe only the current frame.
        // EscapeReset is called here each time, and its own guard limits the setup to once.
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

        EscapeReset();
    }


    #region Escape
    /// <summary>
    /// Escape behaviour states: heading to the hiding place, heading to a supply package, and
    /// engaging a nearby enemy.
    /// </summary>
    public enum EscapeState
    {
        S1_Hidden,
        S2_PickUp,
        S3_Fighting,
    }
    /// <summary>
    /// Starts at the hiding state. Update changes it at most once per frame, and the new state acts
    /// on the following frame.
    /// </summary>
    public EscapeState m_EscapeState = EscapeState.S1_Hidden;

    /// <summary>
    /// True from the escape setup until the timer callback fires. Update runs the escape state
    /// machine only while it is set.
    /// </summary>
    public bool isEscapeModel = false;
    /// <summary>
    /// Filled once from the escape-enemy component's hiding place during setup.
    /// </summary>
    public Vector3 m_HiddenPos = Vector3.zero;
    public Vector3 m_PickPos = Vector3.zero;
    private BattleDropComp m_drop = null;
    private EscapeComp m_escape = null;
    private EscapeEnemyComp m_escapeEnemy = null;
    /// <summary>
    /// Guards the one-time escape setup.
    /// </summary>
    private bool isEscapeReset = false;

    public void EscapeReset()
    {
        // Only escape levels enter escape mode. Elsewhere isEscapeModel stays false, and Update
        // uses plain target selection and sighting.
        if (LevelSys.Instance.GetLevelType() == LevelType.Level_Escape_Type)
        {
            if (isEscapeReset == false)
            {
                isEscapeReset = true;
                
                isEscapeModel = true;

                // Components are fetched once and reused by the state machine in Update.
                m_drop = LevelSys.Instance.GetPlayMode().GetComponent<BattleDropComp>(ModeComponentType.COMP_BATTLEFIELD_DROP);
                m_escape = LevelSys.Instance.GetPlayMode().GetComponent<EscapeComp>(ModeComponentType.COMP_ESCAPE);
                m_escapeEnemy = LevelSys.Instance.GetPlayMode().GetComponent<EscapeEnemyComp>(ModeComponentType.COMP_ESCAPE_ENEMY);

                m_HiddenPos = m_escapeEnemy.GetHiddenPlace();

                // Timer.Instance.Add receives 180 and 1 along with a callback that switches escape
                // mode off. The handle it returns is kept so Over can remove the timer.
                timeobj = Timer.Instance.Add(180.0f, 1, () =>
                {
                    isEscapeModel = false;
                });
            }
        }
    }

    /// <summary>
    /// Handle of the escape timer; null before setup and after Over.
    /// </summary>
    object timeobj;

    /// <summary>
    /// Removes the escape timer if still registered and clears the handle, so the callback cannot
    /// later change this sensor. Skipped when the Timer singleton is gone.
    /// </summary>
    public override void Over()
    {
        if (timeobj != null && Timer.Instance != null)
        {
            Timer.Instance.Remove(timeobj);
            timeobj = null;
        }
    }

    #endregion

    // Update is called once per frame.
    public override void Update()
    {
        // Advanced before the Stop check, so the target lock keeps expiring while the owner is
        // stopped.
        NowTime += Time.deltaTime;

        if (!Owner.BlackBoard.Stop)
        {
            Reset();

            enemy = FindClosestEnemy();

            // Decides whether normal sensing below runs. It is true outside escape mode, and in
            // escape mode only when retaliation or S3_Fighting engages an enemy this frame.
            bool jumpNext = true;

            if (isEscapeModel)
            {
                jumpNext = false;
                // With no living enemy, the distance defaults to 100, above the 10 unit engage
                // radius, so no enemy triggers fighting.
                float distance = 100;
                if (enemy != null && enemy.IsAlive)
                {
                    // Measured from the eye to the enemy's position, not to its aim point as the
                    // sensing block below does.
                    distance = Vector3.Distance(enemy.Position, Owner.TransformEye.position);
                }

                // Engage radius: an enemy closer than 10 units pulls the owner into S3_Fighting
                // from either other state.
                float max = 10;

                switch (m_EscapeState)
                {
                    case EscapeState.S1_Hidden:

                        // A supply package counts as present when its position is not
                        // Vector3.zero, and this outranks a nearby enemy.
                        if(m_drop.GetSupplyPackagePos() != Vector3.zero)
                        {
                            m_EscapeState = EscapeState.S2_PickUp;
                        }
                        else if(distance < max)
                        {
                            m_EscapeState = EscapeState.S3_Fighting;
                        }
                        else if(Vector3.Distance(m_HiddenPos , Owner.TransformEye.position)>3)
                        {
                            if (Owner.BlackBoard.VisibleTargetPosition != m_HiddenPos)
                            {
                                Owner.BlackBoard.VisibleTargetPosition = m_HiddenPos;
                                
                                SendLostEvent(enemy);

                                Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, true);
                            }
                        }
                        else
                        {
                            // At the hiding place with FightBack set, only a valid EnemyInjuredMe
                            // fact makes the owner retaliate: the attacker becomes the enemy and
                            // normal sensing is enabled. Without FightBack, an enemy inside
                            // WeaponRange sends the owner to S3_Fighting.
                            bool fightBack = Owner.WorldState.GetProperty(PropertyKey.FightBack).GetBool();
                            Fact fact = Owner.Memory.GetValidFact(EventTypes.EnemyInjuredMe);
                            if (fightBack)
                            {
                                if (fact != null)
                                {
                                    enemy = fact.Agent;
                                    jumpNext = true;
                                    SendSeeEvent(enemy);
                                }
                            }
                            else if(distance < Owner.BlackBoard.WeaponRange)
                            {
                                m_EscapeState = EscapeState.S3_Fighting;
                            }
                        }
  
                        break;


                    case EscapeState.S2_PickUp:
                        // A vanished package returns the owner to hiding, and a nearby enemy still
                        // takes priority. Otherwise the owner retaliates if injured, or steers to
                        // the package with one lost event per new package position.
                        if (m_drop.GetSupplyPackagePos() == Vector3.zero)
                        {
                            m_EscapeState = EscapeState.S1_Hidden;
                        }
                    
                        else if(distance < max)
                        {
                            m_EscapeState = EscapeState.S3_Fighting;
                        }
                        else
                        {
                            bool fightBack = Owner.WorldState.GetProperty(PropertyKey.FightBack).GetBool();
                            Fact fact = Owner.Memory.GetValidFact(EventTypes.EnemyInjuredMe);
                            if (fightBack && fact != null)
                            {
                                enemy = fact.Agent;
                                jumpNext = true;
                                SendSeeEvent(enemy);
                            }
                            else if (Owner.BlackBoard.VisibleTargetPosition != m_drop.GetSupplyPackagePos())
                            {
                                Owner.BlackBoard.VisibleTargetPosition = m_drop.GetSupplyPackagePos();

                                SendLostEvent(enemy);

                                Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, true);
                            }
                        }
                    
                     
                        break;
                    
                    
                    case EscapeState.S3_Fighting:
                        // Leaving the engage radius returns to S1_Hidden, not to the package
                        // state. S1_Hidden moves on to S2_PickUp the next frame if a package
                        // exists.
                        if(distance >= max)
                        {
                            m_EscapeState = EscapeState.S1_Hidden;
                        }
                        else
                        {
                            jumpNext = true;
    
                            // Reports the enemy seen and enables normal sensing for this frame.
                            SendSeeEvent(enemy);
                        }
                        break;
                }



            }

            // DistanceToTarget below is written even when jumpNext is false. In that case no other
            // flag is set here, beyond those set by the state machine.
            if (enemy != null && enemy.IsAlive)
            {
                Vector3 forward = Owner.BlackBoard.Desires.Rotation * Vector3.forward;

                Vector3 origin = Owner.TransformEye.position;

                Vector3 dir = enemy.TransformTarget.position - origin;

                float dist = dir.magnitude;
            
                Owner.BlackBoard.DistanceToTarget = dist;
            
                dir.Normalize();

                // if the NPC can't sense the target.
                if (jumpNext)
                {
                    // SightFov is compared with the angle off the desired facing, so it is a
                    // half-angle. The rejection is skipped when the level has an enemy target.
                    if (dist > Owner.BlackBoard.SightRange || Vector3.Angle(forward, dir) > Owner.BlackBoard.SightFov)
                    {
                        if (LevelSys.Instance.GetEnemysTarget() == null)
                        {
                            Owner.BlackBoard.VisibleTargetPosition = enemy.transform.position;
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
                        Owner.WorldState.SetProperty(PropertyKey.InWeaponRange,true);
                    
                    }

                    if (dist < Owner.BlackBoard.MeleeRange)
                    {
                        Owner.WorldState.SetProperty(PropertyKey.InMeleeRange, true);
                    }

                    // Any hit on CheckLostMask between the eye and the target's aim point means
                    // the view is blocked.
                    int hitCount = Physics.RaycastNonAlloc(origin, dir, UnGfx.rayHits, dist, ObjectLayerMask.CheckLostMask,
                        QueryTriggerInteraction.Ignore);

                    // Occlusion is handled only when the level has no enemy target; otherwise an
                    // occluded enemy is reported as seen.
                    if (hitCount > 0 && LevelSys.Instance.GetEnemysTarget() == null)
                    {
                        // The first occluded frame of this sensor, or of a target other than
                        // curTarget, still counts as a sighting. Later occluded frames report the
                        // same target lost while keeping it as VisibleTarget.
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

                        // Each of these two flags needs alignment within 10 degrees, measured from
                        // the owner's desired facing and from the enemy's facing.
                        if (Vector3.Angle(forward, dir) < 10.0f)
                        {
                            Owner.WorldState.SetProperty(PropertyKey.LookingAtTarget, true);
                        }

                        if (Vector3.Angle(enemy.Forward, -dir) < 10.0f)
                        {
                            Owner.WorldState.SetProperty(PropertyKey.EnemyLookingAtMe, true);
                        }

                        // Vector3.Angle returns 0 to 180, so this holds when the enemy faces
                        // within 45 degrees of the owner. For example, an enemy turned 30 degrees
                        // away gives 150.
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
                // No living target: the owner patrols and LossTarget is raised.
                Owner.WorldState.SetProperty(PropertyKey.InPatrolRange, true);
                Owner.WorldState.SetProperty(PropertyKey.LossTarget, true);
            }
        }
    }

    void SendLostEvent(Agent target)
    {
        // A lost fact is made only while an EnemySee fact exists, once per change from seen to
        // lost. It lasts 180 and takes effect after a random 0.2 to 0.6 delay.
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
        // LossTarget is raised on every call, even without a fact to replace.
        Owner.WorldState.SetProperty(PropertyKey.LossTarget, true);
    }

    void SendSeeEvent(Agent target)
    {
        // Swaps any EnemyLost fact for an immediate EnemySee fact lasting 100 at the target's
        // current position.
        Owner.Memory.RemoveFact(EventTypes.EnemyLost);

        Fact f = FactFactory.Create(EventTypes.EnemySee);

        f.Position = target.Position;
        f.Delay = 0;
        f.LiveTime = 100.0f;
        f.Agent = target;

        Owner.AddFactToMemory(f);

        // A sighting also clears LossTarget and requests RotateShoot for this frame.
        Owner.WorldState.SetProperty(PropertyKey.SeeEnemy, true);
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
        // Retaliation overrides both the lock and the rescan delay; the attacker from a valid
        // EnemyInjuredMe fact is returned while FightBack is set.
        if (fightBack && fact != null)
        {
            tgt = fact.Agent;
            return tgt;
        }


        // A live target stays locked while NowTime is below ChangeTime.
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
                if (EnmeyInMySight(hero))
                {
                    bNeedCheckSight = true;
                }
            }
            // A visible pick always beats an unseen one. A closer visible agent replaces a visible
            // pick only below half its squared distance: against a pick at 100, a squared distance
            // of 49 wins and 64 does not. A farther visible agent can replace a closer unseen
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
                        if (EnmeyInMySight(a))
                        {
                            if (bNeedCheckSight && toEnemy.sqrMagnitude < md / 2)
                            {
                                tgt = l[i];
                                md = toEnemy.sqrMagnitude;
                                bNeedCheckSight = true;
                            }
                            else if (!bNeedCheckSight)
                            {
                                tgt = l[i];
                                md = toEnemy.sqrMagnitude;
                                bNeedCheckSight = true;
                            }
                        }
                        else if (!bNeedCheckSight)
                        {
                            bNeedCheckSight = false;
                            tgt = l[i];
                            md = toEnemy.sqrMagnitude;
                        }
                    }
                    else if (!bNeedCheckSight)
                    {
                        if (EnmeyInMySight(a))
                        {
                            bNeedCheckSight = true;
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
    /// Uses the range and half-angle cone test, ignored when the level has an enemy target, then
    /// the occlusion raycast. Returns true only if nothing on CheckLostMask blocks the line.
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


}
