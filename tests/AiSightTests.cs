/*
 * Checks that each kind of ComponentSensors eye turns the positions, teams and health of agents
 * into an observer's world-state flags, blackboard target and memory facts after each
 * EngineHost.Step. Every test builds its agents on the ground plane, moves or kills them, steps
 * the engine, then asserts. The constructor makes one "Battle" object with the zone, level, player
 * and timer components before any agent exists, and NewAgent puts the agents to be seen into
 * GameZone.Instance.Enemies.
 */
using UnityEngine;
using Xunit;
using Sensor = ComponentSensors.SensorType;

public class AiSightTests : GameTest {
    readonly LevelSys level;

    /// <summary>
    /// GetComponent&lt;LevelSys&gt; keeps the level so tests can later set its Hero and CurOwner.
    /// </summary>
    public AiSightTests() {
        level = new GameObject("Battle", typeof(GameZone), typeof(LevelSys), typeof(Player), typeof(Timer)).GetComponent<LevelSys>();
    }

    /// <summary>
    /// With listed false the agent stays out of GameZone.Instance.Enemies; the player-eye test does
    /// this for its own observer.
    /// </summary>
    static Agent NewAgent(float x, float z, TeamType team, Sensor? sensor = null, bool listed = true) {
        var go = new GameObject("Agent");
        go.transform.position = new Vector3(x, 0, z);
        var agent = go.AddComponent<AgentHuman>();
        agent.Team = team;
        if (sensor != null) go.AddComponent<ComponentSensors>().Sensor = sensor.Value;
        if (listed) GameZone.Instance.Enemies.Add(agent);
        return agent;
    }

    /// <summary>
    /// Reads a boolean flag from the agent's world state, so every assertion below is about flags
    /// written during the last step.
    /// </summary>
    static bool Is(Agent a, PropertyKey key) => a.WorldState.GetProperty(key).GetBool();

    [Fact]
    public void PlayerEyesSeeLivingEnemiesInRange() {
        var me = NewAgent(0, 0, TeamType.Good, Sensor.EyesPlayer, false);
        var enemy = NewAgent(0, 10, TeamType.Bad);
        NewAgent(0, 2, TeamType.Good);
        EngineHost.Step();
        Assert.False(Is(me, PropertyKey.SeeEnemy));
        enemy.transform.position = new Vector3(0, 0, 3);
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.SeeEnemy));
        me.IsVisible = false;
        enemy.transform.position = new Vector3(0, 0, 10);
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.SeeEnemy));
        me.IsVisible = true;
        enemy.transform.position = new Vector3(0, 0, 3);
        enemy.BlackBoard.Health = 0;
        EngineHost.Step();
        Assert.False(Is(me, PropertyKey.SeeEnemy));
    }

    [Fact]
    public void AiEyesSenseTheHeroByRangeAndCone() {
        var me = NewAgent(0, 0, TeamType.Bad, Sensor.EyesAI);
        var hero = NewAgent(0, 10, TeamType.Good);
        level.GetComponent<Player>().Owner = hero;
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.SeeEnemy) && Is(me, PropertyKey.InWeaponRange) && Is(me, PropertyKey.LookingAtTarget));
        Assert.False(Is(me, PropertyKey.InMeleeRange) || Is(me, PropertyKey.InPatrolRange));
        Assert.Same(hero, me.BlackBoard.VisibleTarget);
        Assert.Equal(10, me.BlackBoard.DistanceToTarget, 3);
        Assert.Same(hero, me.Memory.GetFact(EventTypes.EnemySee).Agent);

        hero.transform.position = new Vector3(10, 0, 1);   // beside: out of the 60 degree cone
        EngineHost.Step();
        // At (10,0,1) the distance is about 10.05, almost unchanged, so it is the angle of about
        // 84 degrees from forward that drops sight; the EnemySee fact is replaced by an EnemyLost
        // fact naming the hero.
        Assert.True(Is(me, PropertyKey.InPatrolRange));
        Assert.False(Is(me, PropertyKey.SeeEnemy));
        Assert.Null(me.BlackBoard.VisibleTarget);
        Assert.Null(me.Memory.GetFact(EventTypes.EnemySee));
        var lost = me.Memory.GetFact(EventTypes.EnemyLost);
        Assert.Same(hero, lost.Agent);
        hero.transform.position = new Vector3(0, 0, 30);   // out of range
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.InPatrolRange));
        // Assert.Same checks that the EnemyLost fact is kept as the same object, not made again,
        // while the hero stays unseen.
        Assert.Same(lost, me.Memory.GetFact(EventTypes.EnemyLost));

        var owner = NewAgent(0, 1.5f, TeamType.Good);
        // Setting CurOwner makes the new agent at 1.5 the target, close enough for melee range,
        // and seeing a target removes the EnemyLost fact.
        level.CurOwner = owner;
        EngineHost.Step();
        Assert.Same(owner, me.BlackBoard.VisibleTarget);
        Assert.True(Is(me, PropertyKey.InMeleeRange));
        Assert.Null(me.Memory.GetFact(EventTypes.EnemyLost));
    }

    [Fact]
    public void AiEyesBehindAWallSeeOnceThenLose_AndAStoppedAgentWaitsKeepingItsFlags() {
        var me = NewAgent(0, 0, TeamType.Bad, Sensor.EyesAI);
        level.GetComponent<Player>().Owner = NewAgent(0, 10, TeamType.Good);
        var wall = new GameObject("Wall", typeof(BoxCollider)).transform;
        wall.position = new Vector3(0, 0, 5);
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.SeeEnemy));
        EngineHost.Step();
        Assert.False(Is(me, PropertyKey.SeeEnemy) || Is(me, PropertyKey.InWeaponRange));
        Assert.NotNull(me.Memory.GetFact(EventTypes.EnemyLost));
        Assert.Null(me.Memory.GetFact(EventTypes.EnemySee));

        wall.position = new Vector3(50, 0, 5);
        EngineHost.Step();
        // With the wall moved away, Wait is cleared and Stop set; after the next step both Wait
        // and SeeEnemy read true.
        me.WorldState.SetProperty(PropertyKey.Wait, false);
        me.BlackBoard.Stop = true;
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.Wait) && Is(me, PropertyKey.SeeEnemy));   // a stopped agent keeps its flags
    }

    [Fact]
    public void MasterEyesPickLockAndFightBack() {
        var me = NewAgent(0, 0, TeamType.Bad, Sensor.EyesMaster);
        level.Hero = NewAgent(0, 10, TeamType.Good);
        var near = NewAgent(2, 4, TeamType.Good);
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.InPatrolRange) && Is(me, PropertyKey.LossTarget));   // no target before ChangeTargetDelay
        EngineHost.RunSeconds(1);
        Assert.Same(near, me.BlackBoard.VisibleTarget);
        near.transform.position = new Vector3(0, 0, 50);
        // Four more seconds keep the lock at distance 50; 1.5 seconds after that the target
        // becomes the hero.
        EngineHost.RunSeconds(4);
        Assert.Equal(50, me.BlackBoard.DistanceToTarget, 1);                                 // still locked on
        EngineHost.RunSeconds(1.5f);
        Assert.Same(level.Hero, me.BlackBoard.VisibleTarget);

        var attacker = NewAgent(-3, 6, TeamType.Good);
        var fact = FactFactory.Create(EventTypes.EnemyInjuredMe);
        fact.Agent = attacker;
        // LiveTime 1 lets the injury fact expire, as the check after one more second expects.
        fact.LiveTime = 1;
        me.AddFactToMemory(fact);
        EngineHost.Step();
        Assert.Same(level.Hero, me.BlackBoard.VisibleTarget);                                // FightBack off
        me.WorldState.SetProperty(PropertyKey.FightBack, true);
        EngineHost.Step();
        Assert.Same(attacker, me.BlackBoard.VisibleTarget);
        EngineHost.RunSeconds(1);
        Assert.Null(me.Memory.GetValidFact(EventTypes.EnemyInjuredMe));

        // With every Good agent at zero health no target remains, and the patrol and loss flags
        // return.
        level.Hero.BlackBoard.Health = attacker.BlackBoard.Health = near.BlackBoard.Health = 0;
        EngineHost.Step();
        Assert.True(Is(me, PropertyKey.InPatrolRange) && Is(me, PropertyKey.LossTarget));
    }
}
