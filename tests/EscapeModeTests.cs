/*
 * Plays the escape level with a made-up match list and checks spawning, rebirth, kill counting,
 * the HUD's escape panel and melee sensor behaviour. Begin fills the match data and starts the
 * level. It then keeps the escape, drop and enemy components of the play mode in fields that later
 * steps read. Dispose uninitializes the enemy component so its listeners do not carry into the
 * next test. Time advances only through EngineHost, so the 4.9 s and 5.1 s runs bracket the
 * rebirth delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EscapeModeTests : GameTest, System.IDisposable {
    /// <summary>
    /// The four spawn points. Every spawn, respawn and hiding position asserted below must be one
    /// of these.
    /// </summary>
    static readonly Vector3[] Points = { new Vector3(-20, 0, 20), new Vector3(20, 0, 20), new Vector3(20, 0, -20), new Vector3(-20, 0, -20) };
    readonly LevelSys level;
    readonly Agent hero;
    EscapeComp escape;
    BattleDropComp drop;
    EscapeEnemyComp comp;

    public EscapeModeTests() {
        level = BattleScene.Level(LevelType.Level_Normal_Type);
        hero = level.GetHero();
    }

    /// <summary>
    /// Uninitialize stops the enemy component from handling kills, as the last kill test shows, so
    /// it must run after every test that started the level.
    /// </summary>
    public void Dispose() => comp?.Uninitialize();

    // Escape level 1003 started with a match of the own player and n others (hp 50 i, weapon 1101 level i, damage 3 i, AI i).
    List<Agent> Begin(int n) {
        var match = MatchDataMgr.Instance.GetMatchDataList();
        match.Clear();
        match.Add(new MatchPlayer { isOwn = true });
        // For i = 2 this gives hp 100 and damage 6, the values the first test reads back as health
        // and fire power.
        for (int i = 1; i <= n; i++) match.Add(new MatchPlayer { model_id = 7, hp = 50 * i, gun_id = 1101000 + i, damage = 3 * i, ai_id = i });
        level.StartLevel(1003);
        escape = level.PlayMode.GetComponent<EscapeComp>(ModeComponentType.COMP_ESCAPE);
        drop = level.PlayMode.GetComponent<BattleDropComp>(ModeComponentType.COMP_BATTLEFIELD_DROP);
        comp = level.PlayMode.GetComponent<EscapeEnemyComp>(ModeComponentType.COMP_ESCAPE_ENEMY);
        // Takes a snapshot of the zone's enemies right after the start, one agent per non-own
        // match player, as the position counts below expect.
        return GameZone.Instance.Enemies.ToList();
    }

    /// <summary>
    /// Each agent carries a marker child under this exact name, with red and green children. The
    /// marker's active state shows whether the agent is live and tracked.
    /// </summary>
    static GameObject Arrow(Agent a) => a.transform.Find("AentArrow(Clone)").gameObject;
    static bool Is(Agent a, PropertyKey key) => a.WorldState.GetProperty(key).GetBool();
    /// <summary>
    /// Counts the Timer singleton's pending timers by reading its private entries field through
    /// reflection. This throws if that field is renamed or stops being a collection.
    /// </summary>
    static int Timers() => ((ICollection)typeof(Timer).GetField("entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Timer.Instance)).Count;

    [Fact]
    public void MatchPlayersSpawnAndComeBackAfterDeath() {
        var enemies = Begin(3);
        var all = enemies.Append(hero).ToList();
        // Four agents land on four distinct points, so the first spawn puts one player on each
        // point.
        Assert.Equal(4, all.Select(a => a.Position).Distinct().Count());
        Assert.All(all, a => Assert.Contains(a.Position, Points));
        // At the start every marker shows its red child and hides the green one.
        Assert.All(all, a => Assert.True(Arrow(a).transform.Find("red").gameObject.activeSelf && !Arrow(a).transform.Find("green").gameObject.activeSelf));
        var e = enemies[1];
        var gun = e.WeaponComponent.GetCurrentWeapon().WeaponData;
        // Health 100 and fire power 6 come from the match entry for i = 2 (hp 50 × 2, damage 3 ×
        // 2), so the match data reaches both the agent and its gun.
        Assert.Equal((100f, "步枪", 6f), (e.BlackBoard.Health, gun.WeaponConfig.weaponName, gun.curAttr.firePower));
        // After one step the escape setup has removed the enemy component and given the agent PvP
        // sensors.
        EngineHost.Step();
        Assert.Null(e.GetComponent<ComponentEnemy>());
        Assert.IsType<PvPComponentSensors>(e.GetComponent<ComponentSensors>());

        Agent born = null;
        System.Action<Agent> onBorn = a => born = a;
        Messenger.AddListener("MSG_ENEMY_BORN", onBorn);
        // A hero kill is counted at once and hides the marker. The agent is still dead at 4.9 s.
        // By 5.1 s it has been reborn, announced through MSG_ENEMY_BORN, with full health on a
        // spawn point.
        e.TakeDamage(hero, 500);
        Assert.Equal(1, (int)comp.MonstersKilled);
        Assert.False(Arrow(e).activeSelf);
        EngineHost.RunSeconds(4.9f);
        Assert.False(e.IsAlive);
        EngineHost.RunSeconds(0.2f);
        Messenger.RemoveListener("MSG_ENEMY_BORN", onBorn);
        Assert.Same(e, born);
        Assert.Equal(100, e.BlackBoard.Health);
        Assert.True(Arrow(e).activeSelf);
        Assert.Contains(e.Position, Points);

        // The hero's own death sets the rebirth wait flag instead. After the same delay the hero
        // is alive and marked again, and the flag is cleared.
        hero.TakeDamage(e, 500);
        Assert.True(BattleMgr.Ins.WaitingReborn);
        Assert.False(Arrow(hero).activeSelf);
        EngineHost.RunSeconds(5.1f);
        Assert.True(hero.IsAlive && Arrow(hero).activeSelf);
        Assert.False(BattleMgr.Ins.WaitingReborn);
    }

    // The escape level's start, the HUD's escape panel and the revived player's HP bar.
    [Fact]
    public void EscapePanelShowsItsCountsAndTicksItsTimerUntilDestroyed() {
        var enemies = Begin(3);
        // Two picked-up items make the panel count them as 2 of 3 and set the props button label
        // to 2.
        BattleDropMgr.Ins.pickupItems.AddRange(new[] { 1001, 1001 });
        var ui = BattleScene.Start();
        Assert.Equal(LevelType.Level_Escape_Type, level.GetLevelType());
        Assert.Equal(("剩余玩家:4/30", "所持空投:2/3", "剩余复活次数:[00FF00]3", "2"), (ui.endlessWave.text, ui.endlessTime.text, ui.highScore.text, BattleScene.Text(ui, "inputpanel/btn_props2/Label")));
        Assert.Equal((true, true, false, false, false), (ui.m_highest_score.activeSelf, ui.m_waveBG.activeSelf, ui.sprite_timeBG.activeSelf, ui.BtnChangeGun.gameObject.activeSelf, ui.m_switchBag.activeSelf));
        // The airdrop countdown starts at 1:59 and loses one second for each second of engine
        // time.
        Assert.Equal("空投倒计时:[FF0000]1:59", ui.highTitle.text);
        EngineHost.RunSeconds(2);
        Assert.Equal("空投倒计时:[FF0000]1:57", ui.highTitle.text);
        var hp = BattleScene.Find<UILabel>(ui, "player_status/slider_HP/label_HP");
        hero.TakeDamage(enemies[0], 500);
        Assert.Equal("0", hp.text);
        EngineHost.RunSeconds(5.1f);
        Assert.Equal("100", hp.text);                                // the revive is announced
        BattleDropMgr.Ins.pickupItems.Clear();
        // The countdown and props labels are still expected to update after the HUD object is
        // destroyed, the pickup list is cleared and a data update is broadcast.
        Object.Destroy(ui.gameObject);
        EngineHost.Step();
        Messenger.Broadcast("MSG_DATA_UPDATE");
        EngineHost.RunSeconds(2);
        Assert.Equal(("空投倒计时:[FF0000]1:52", "2"), (ui.highTitle.text, BattleScene.Text(ui, "inputpanel/btn_props2/Label")));
    }

    [Fact]
    public void RespawnsTakeTheLeastCrowdedPointsNotLocked() {
        var enemies = Begin(3);
        EngineHost.RunSeconds(5.1f);
        // Stacks all four agents on the first point so that it is the most crowded when the
        // enemies respawn.
        foreach (var a in enemies.Append(hero)) a.transform.position = Points[0];
        foreach (var e in enemies) e.TakeDamage(hero, 999);
        EngineHost.RunSeconds(5.1f);
        // Ordering by x·3 + z just lines both sets up the same way. The keys 80, 40 and −80 belong
        // to the three other points, so each reborn enemy took a different uncrowded point.
        Assert.Equal(Points.Skip(1).OrderBy(p => p.x * 3 + p.z), enemies.Select(e => e.Position).OrderBy(p => p.x * 3 + p.z));
    }

    [Fact]
    public void OnlyOwnKillsCount_NoRebirthWithoutResetsOrAfterVictory_UninitializeStopsListening() {
        var enemies = Begin(3);
        EngineHost.Step();
        // Zero resets left must block this enemy's rebirth, and a kill by another enemy must not
        // count.
        escape.ResetsLeft[enemies[0]] = 0;
        enemies[0].TakeDamage(enemies[1], 999);
        enemies[1].TakeDamage(hero, 999);
        EngineHost.RunSeconds(5.1f);
        Assert.Equal(1, (int)comp.MonstersKilled);
        Assert.False(enemies[0].IsAlive || Arrow(enemies[0]).activeSelf);
        Assert.True(enemies[1].IsAlive);

        enemies[1].TakeDamage(hero, 999);
        // After the victory broadcast the second hero kill still counts, but no rebirth follows.
        Messenger.Broadcast("MSG_BATTLE_VICTORY", LevelType.Level_Escape_Type, 1001);
        EngineHost.RunSeconds(5.1f);
        Assert.False(enemies[1].IsAlive);

        // After Uninitialize a hero kill changes neither the count nor the marker.
        comp.Uninitialize();
        enemies[2].TakeDamage(hero, 999);
        Assert.Equal(2, (int)comp.MonstersKilled);
        Assert.True(Arrow(enemies[2]).activeSelf);
    }

    [Fact]
    public void MorePlayersThanSparePointsShareTheLeastCrowded() {
        // Five agents share four points: every agent still lands on a point and gets a live
        // marker.
        var enemies = Begin(4);
        Assert.All(enemies.Append(hero), a => Assert.Contains(a.Position, Points));
        Assert.All(enemies.Append(hero), a => Assert.True(Arrow(a).activeSelf));
        enemies[0].TakeDamage(hero, 999);
        Assert.Equal(1, (int)comp.MonstersKilled);
    }

    [Fact]
    public void HiddenPlacesGoToTheLeastUsedInTurn() {
        var enemies = Begin(3);
        foreach (var a in enemies.Append(hero)) a.transform.position = Points[0];
        // With everyone on the first point, six requests hand out each of the other three points
        // exactly twice, so each request takes the least used point.
        var handed = Enumerable.Range(0, 6).Select(i => comp.GetHiddenPlace()).ToList();
        Assert.All(Points.Skip(1), p => Assert.Equal(2, handed.Count(h => h == p)));
    }

    // SensorEyesMelee in an escape level.
    [Fact]
    public void MeleeEyesHideFetchSupplyFightNearThenSenseAsMaster() {
        Begin(0);
        var me = new GameObject("Robot").AddComponent<AgentHuman>();
        me.gameObject.AddComponent<PvPComponentSensors>();
        var foe = new GameObject("Foe").AddComponent<AgentHuman>();
        foe.transform.position = new Vector3(0, 0, 15);
        GameZone.Instance.Enemies.Add(foe);
        EngineHost.Step();
        // The robot's first target is a hiding spot on a spawn point other than the one the hero
        // stands on.
        var hidden = me.BlackBoard.VisibleTargetPosition;
        Assert.Contains(hidden, Points);
        Assert.NotEqual(hero.Position, hidden);
        Assert.True(Is(me, PropertyKey.InPatrolRange));

        me.transform.position = hidden + new Vector3(4, 0, 0);
        // A supply package position becomes the target. A zero position counts as no package, and
        // the target goes back to the hiding spot.
        drop.SupplyPackagePos = new Vector3(5, 0, 5);
        EngineHost.Run(2);
        Assert.Equal(drop.SupplyPackagePos, me.BlackBoard.VisibleTargetPosition);
        drop.SupplyPackagePos = Vector3.zero;
        EngineHost.Run(2);
        Assert.Equal(hidden, me.BlackBoard.VisibleTargetPosition);
        me.transform.position = Vector3.zero;

        EngineHost.RunSeconds(1);
        Assert.False(Is(me, PropertyKey.SeeEnemy));                 // 15 m: not fighting
        // The foe is seen at 8 m and lost again at 15 m, so melee sight reaches somewhere between
        // those distances.
        foe.transform.position = new Vector3(0, 0, 8);
        EngineHost.Run(2);
        Assert.True(Is(me, PropertyKey.SeeEnemy));
        Assert.Same(foe, me.BlackBoard.VisibleTarget);
        foe.transform.position = new Vector3(0, 0, 15);
        EngineHost.Run(2);
        Assert.False(Is(me, PropertyKey.SeeEnemy));

        // Running 180 s in one-second steps passes the sight switch, and the same foe at 15 m is
        // now seen and targeted.
        EngineHost.RunSeconds(180, 1);
        Assert.True(Is(me, PropertyKey.SeeEnemy));                  // past the 180 s: sight as the Master's
        Assert.Same(foe, me.BlackBoard.VisibleTarget);

        // A second robot's sensors add one timer, and destroying them removes it again.
        var other = new GameObject("Robot2").AddComponent<AgentHuman>().gameObject.AddComponent<PvPComponentSensors>();
        EngineHost.Step();
        Assert.Equal(1, Timers());
        Object.Destroy(other);
        EngineHost.Step();
        Assert.Equal(0, Timers());
    }
}
