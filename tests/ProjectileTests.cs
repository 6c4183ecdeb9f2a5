/*
 * Tests ProjectileManager and the flame, laser and suicide-explosion projectiles. Each test has a
 * scene with a zone, a level, a player, combat effects, and a game camera at the origin looking
 * along +z. The constructor instantiates the manager prefab and runs one second. Tests place
 * agents with NewAgent and shoot through Fire, which uses the shared gun: fire interval 0.5, fire
 * power 10. So a single hit takes an agent from 100 health to 90.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProjectileTests : GameTest {
    readonly ProjectileManager manager;
    readonly GameObject cameraObject;
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so a test that changes this gun does
    /// not affect the others.
    /// </summary>
    readonly GunData gun = new GunData { FireInterval = 0.5f };

    public ProjectileTests() {
        new GameObject("Battle", typeof(GameZone), typeof(LevelSys), typeof(Player), typeof(CombatEffectsManager));
        cameraObject = new GameObject("Camera", typeof(Camera), typeof(GameCamera));
        manager = Object.Instantiate(Resources.Load<GameObject>("Prefabs/ProjectileManager")).GetComponent<ProjectileManager>();
        gun.curAttr.firePower = 10;
        EngineHost.RunSeconds(1);
    }

    static Agent NewAgent(float x, float z, TeamType team, bool hitZone = false) {
        var go = new GameObject("Agent", typeof(ComponentWeapons));
        go.transform.position = new Vector3(x, 0, z);
        var agent = go.AddComponent<AgentHuman>();
        agent.Team = team;
        // Every agent starts with its trigger held. Tests release it to end a continuous shot.
        agent.BlackBoard.Desires.WeaponTriggerOn = true;
        if (hitZone) {
            // A box collider on the HitZone layer gives the laser something to hit. The laser
            // tests pass true for this.
            var zone = new GameObject("Body", typeof(BoxCollider), typeof(HitZone)) { layer = ObjectLayer.HitZone };
            zone.transform.SetParent(go.transform, false);
        }
        return agent;
    }

    Projectile Fire(ProjectileType type, Agent shooter, Vector3 from) {
        Projectile p = null;
        // ForceSpawnProjectile hands back the projectile through the ref argument, which Fire
        // returns.
        manager.ForceSpawnProjectile(type, from, Vector3.forward, Settings(shooter), ref p);
        return p;
    }

    /// <summary>
    /// The shooter's own transform is passed as ignoreTransform.
    /// </summary>
    Projectile.InitSettings Settings(Agent shooter) =>
        new Projectile.InitSettings { agent = shooter, gunData = gun, ignoreTransform = shooter.transform };

    [Fact]
    public void ManagerSpawnsPoolsAndReuses() {
        Assert.Same(manager, ProjectileManager.Instance);
        var shooter = NewAgent(0, 0, TeamType.Good);
        var flame = Fire(ProjectileType.Flame, shooter, Vector3.zero);
        Assert.IsType<ProjectileFlame>(flame);
        Assert.True(flame.gameObject.activeSelf);
        EngineHost.Step();
        Assert.True(flame.gameObject.activeSelf);
        shooter.BlackBoard.Desires.WeaponTriggerOn = false;
        EngineHost.Step();
        // Releasing the trigger deactivates the flame and parks it at y 1000. The next Fire
        // returns the same object from the pool.
        Assert.False(flame.gameObject.activeSelf);
        Assert.Equal(1000, flame.transform.position.y);
        shooter.BlackBoard.Desires.WeaponTriggerOn = true;
        Assert.Same(flame, Fire(ProjectileType.Flame, shooter, Vector3.zero));

        // Pre-caching creates two inactive laser clones at the root. The next laser shot reuses
        // one of them.
        manager.PreCacheProjectile(ProjectileType.Laser, 2);
        var pooled = EngineHost.Roots.Where(g => g.name == "ProjectileLaser(Clone)").ToList();
        Assert.Equal(2, pooled.Count);
        Assert.All(pooled, g => Assert.False(g.activeSelf));
        Assert.Contains(Fire(ProjectileType.Laser, shooter, Vector3.zero).gameObject, pooled);
    }

    [Fact]
    public void ProxyShotsOutsideTheCameraAreDropped() {
        var proxy = NewAgent(0, 0, TeamType.Bad);
        proxy.IsProxy = true;
        // A proxy's shot at z 200 is dropped, while the same shot at z 10 spawns.
        manager.SpawnProjectile(ProjectileType.Flame, new Vector3(0, 0, 200), Vector3.forward, Settings(proxy));
        Assert.Empty(manager.GetComponentsInChildren<Projectile>());
        manager.SpawnProjectile(ProjectileType.Flame, new Vector3(0, 0, 10), Vector3.forward, Settings(proxy));
        Assert.Single(manager.GetComponentsInChildren<Projectile>());
    }

    [Fact]
    public void HitSoundsByLayerDistanceAndSetting() {
        var played = EngineHost.Roots.Single(g => g.name == "ProjectilesAudio").GetComponent<AudioSource>().Played;
        var sound = CVar.GetSafeCvar("EnableSound", true);
        sound.Boolean = true;
        manager.PlayHitSound(ObjectLayer.PhysicsWater, Vector3.one, ProjectileType.Flame);
        manager.PlayHitSound(ObjectLayer.PhysicsMetal, Vector3.one, ProjectileType.Flame);
        manager.PlayHitSound(ObjectLayer.Default, Vector3.one, ProjectileType.Flame);
        // The water, metal and default layers each map to their own hit clip, played in the order
        // they are called.
        Assert.Equal(new[] { "hit_water", "hit_metal", "hit_default" }, played.Select(c => c.name));
        // A plasma hit, a hit 31 units away and a hit with sound turned off play nothing, so the
        // total stays 3.
        manager.PlayHitSound(ObjectLayer.Default, Vector3.one, ProjectileType.Plasma);
        manager.PlayHitSound(ObjectLayer.Default, new Vector3(0, 0, 31), ProjectileType.Flame);
        sound.Boolean = false;
        manager.PlayHitSound(ObjectLayer.Default, Vector3.one, ProjectileType.Flame);
        sound.Boolean = true;
        Assert.Equal(3, played.Count);
    }

    [Fact]
    public void FlameBurnsEnemiesInItsConeOncePerInterval() {
        var shooter = NewAgent(0, 0, TeamType.Good);
        var inCone = NewAgent(0, 4, TeamType.Bad);
        var others = new List<Agent> { NewAgent(4, 0, TeamType.Bad), NewAgent(0, 3, TeamType.Good), NewAgent(0, 20, TeamType.Bad) };
        var flame = Fire(ProjectileType.Flame, shooter, Vector3.zero);
        // The agent 4 units ahead loses 10 straight away.
        Assert.Equal(90, inCone.BlackBoard.Health);
        for (int i = 0; i < 18; i++) {
            EngineHost.Step();
            // Each frame re-inits the flame. Health is still 90 after frame 13 and 80 by frame 18,
            // so damage waits for the fire interval and is not dealt on every init.
            flame.ProjectileInit(Vector3.zero, Vector3.forward, Settings(shooter));
            if (i == 12) Assert.Equal(90, inCone.BlackBoard.Health);
        }
        Assert.Equal(80, inCone.BlackBoard.Health);
        // The agent to the side, the teammate and the enemy 20 units away are all left untouched.
        Assert.All(others, a => Assert.Equal(100, a.BlackBoard.Health));

        Assert.False(flame.IsFinished());
        shooter.WeaponComponent.GetCurrentWeapon().Busy = true;
        // The flame counts as finished while the shooter's weapon is busy, or when the shooter's
        // health is 0.
        Assert.True(flame.IsFinished());
        shooter.WeaponComponent.GetCurrentWeapon().Busy = false;
        shooter.BlackBoard.Health = 0;
        Assert.True(flame.IsFinished());

        var foe = NewAgent(0, 8, TeamType.Bad);                     // the pooled flame in another hand and gun
        var strong = new GunData { FireInterval = 0.5f };
        strong.curAttr.firePower = 25;
        EngineHost.RunSeconds(1);
        flame.ProjectileInit(new Vector3(0, 0, 6), Vector3.back, new Projectile.InitSettings { agent = foe, gunData = strong });
        // The pooled flame is re-inited for the bad foe at z 6 facing back toward z 3, with fire
        // power 25. It takes the good agent at z 3 from 100 to 75. The bad agent at z 4, on the
        // foe's team, stays at 80.
        Assert.Equal((75f, 80f), (others[1].BlackBoard.Health, inCone.BlackBoard.Health));
    }

    [Fact]
    public void LaserHitsTheFirstEnemyPastTheShooter() {
        var shooter = NewAgent(0, 0, TeamType.Good, true);
        var first = NewAgent(0, 10, TeamType.Bad, true);
        var second = NewAgent(0, 15, TeamType.Bad, true);
        var muzzle = new Vector3(0, 0, -1);
        var laser = Fire(ProjectileType.Laser, shooter, muzzle);
        Assert.Equal(90, first.BlackBoard.Health);
        Assert.Equal(100, second.BlackBoard.Health);
        Assert.Equal(100, shooter.BlackBoard.Health);
        // The laser from z -1 hits only the first enemy, whose box of default size 1 has its front
        // face at z 9.5. The hit effect plays there.
        Assert.Equal(new Vector3(0, 0, 9.5f), CombatEffectsManager.Instance.Played.Single());
        EngineHost.Step();
        // A second init one frame later does no damage because the fire interval has not passed.
        laser.ProjectileInit(muzzle, Vector3.forward, Settings(shooter));
        Assert.Equal(90, first.BlackBoard.Health);

        gun.FireInterval = gun.curAttr.firePower = 0;
        for (int i = 0; i < 150; i++) {
            EngineHost.Step();
            laser.ProjectileInit(muzzle, Vector3.forward, Settings(shooter));
        }
        var beam = laser.GetComponentInChildren<LaserBeam>();
        // With no interval and no power, after 150 frames the beam length reaches 99 to 100
        // percent of 1.5 times 10.5, the distance from the muzzle to the hit.
        Assert.InRange(beam.MaxBeamLength, 10.5f * 1.5f * 0.99f, 10.5f * 1.5f);
        shooter.BlackBoard.Desires.WeaponTriggerOn = false;
        EngineHost.Step();
        // Releasing the trigger sets the beam length to 0.
        Assert.Equal(0, beam.MaxBeamLength);

        new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(0, 0, 5);
        gun.curAttr.firePower = 10;
        EngineHost.Step();
        laser.ProjectileInit(muzzle, Vector3.forward, Settings(shooter));
        // A wall at z 5 blocks the beam, so the enemy keeps 90.
        Assert.Equal(90, first.BlackBoard.Health);
    }

    [Fact]
    public void HerosLaserReachesOnlyItsGunsRange() {
        var shooter = NewAgent(0, 0, TeamType.Good, true);
        var far = NewAgent(0, 40, TeamType.Bad, true);
        var smg = new GunData();
        smg.Init(1201);
        Projectile laser = null;
        manager.ForceSpawnProjectile(ProjectileType.Laser, new Vector3(0, 0, -1), Vector3.forward, new Projectile.InitSettings { agent = shooter, gunData = smg, ignoreTransform = shooter.transform }, ref laser);
        // Gun 1201 has a range of 30, so the enemy 40 units away is not hit.
        Assert.Equal((30f, 100f), (smg.curAttr.shootingRange, far.BlackBoard.Health));
    }

    [Fact]
    public void SuicideExplosionHurtsTheOtherTeamAroundOnDeath() {
        var bomber = NewAgent(0, 0, TeamType.Bad);
        bomber.BlackBoard.ModelData = new RoleAttr();
        bomber.BlackBoard.ModelData.EAttr.attack = 30;
        new GameObject("Bomb", typeof(SuicideExplosion)).transform.SetParent(bomber.transform, false);
        var near = NewAgent(0, 3, TeamType.Good);
        var weak = NewAgent(3, 0, TeamType.Good);
        var mate = NewAgent(0, 2, TeamType.Bad);
        var far = NewAgent(0, 10, TeamType.Good);
        weak.BlackBoard.Health = 20;
        var actions = new List<AgentActionFactory.Type>();
        weak.BlackBoard.ActionHandler += a => actions.Add(a.Type);
        EngineHost.Step();
        // The first 50 damage leaves the bomber alive, so nothing explodes. The second kills it,
        // and the explosion deals its attack of 30.
        bomber.TakeDamage(near, 50);
        Assert.Equal(100, near.BlackBoard.Health);
        bomber.TakeDamage(near, 50);
        Assert.Equal(70, near.BlackBoard.Health);
        // The agent with 20 health gets an injury action and then a death action from the 30
        // damage.
        Assert.Equal(new[] { AgentActionFactory.Type.Injury, AgentActionFactory.Type.Death }, actions);
        Assert.Equal(100, mate.BlackBoard.Health);
        // The bomber's teammate 2 units away and the enemy 10 units away are untouched.
        Assert.Equal(100, far.BlackBoard.Health);
    }
}
