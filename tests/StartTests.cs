/*
 * Tests the start flows. HallStart reads the active events and the notice served by GameServer.
 * Kills in a battle count toward the exchange event the hall loaded. StartLevel places level
 * 1001's enemies and guides the HUD's direction arrow. Each event is given a start 10 seconds
 * before now and an end 100 seconds after, so it is running. Tests that start the hall dispose
 * OperateCenter at the end.
 */
using System;
using tf;
using UnityEngine;
using Xunit;

public class StartTests : GameTest {
    [Fact]
    public void HallStartListsTheServersEventsAndShowsItsNotice() {
        // Unix seconds are cast to uint to match the timestamp fields.
        var now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        GameServer.Center.active_info_list.Clear();
        GameServer.Center.active_info_list.Add(new CSGetActiveCenterRes.ActiveInfo { id = 9, type = (int)EnmActiveType.EnmActiveCollect, start_timestamp = now - 10, end_timestamp = now + 100 });
        GameServer.Notice = new NoticeInfo { content = "hello" };
        new GameObject("Hall").AddComponent<HallStart>();
        EngineHost.Run(2);
        Assert.True(OperateCenter.Instance.ActiveIsDuring(EnmActiveType.EnmActiveCollect));
        Assert.Equal("hello", UIManager.Instance.GetComponentInChildren<UIGameNotice>().lblContent.text);
        OperateCenter.Instance.Dispose();
    }

    // The hall's start loads the running exchange event, so the hero's kills in a battle count toward it.
    [Fact]
    public void HerosKillsCountTowardTheExchangeEventTheHallLoaded() {
        var now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Serve is given the same id, 90, as the active entry added below.
        EventCenterTests.Serve(90);
        GameServer.Center.active_info_list.Clear();
        GameServer.Center.active_info_list.Add(new CSGetActiveCenterRes.ActiveInfo { id = 90, type = (int)EnmActiveType.EnmActiveTypeChristmas, start_timestamp = now - 10, end_timestamp = now + 100 });
        SorceExchangeMag.Ins.init();
        new GameObject("Hall").AddComponent<HallStart>();
        EngineHost.Run(2);
        var level = BattleScene.Level(LevelType.Level_Normal_Type);
        level.StartLevel(1001);
        // The list is copied first, so enemies leaving it during the loop cannot break the
        // enumeration.
        foreach (var enemy in GameZone.Instance.Enemies.ToArray()) enemy.TakeDamage(level.GetHero(), 999);
        SorceExchangeMag.Ins.ShowUi();
        EngineHost.Step();
        // Level 1001 has two enemies, so killing both shows full progress of "2/2".
        Assert.Equal("2/2", UIManager.Instance.GetComponentInChildren<UISorceExchangeInfo>().m_lisTaskItem[0].m_tCurProgress.text);
        OperateCenter.Instance.Dispose();
    }

    [Fact]
    public void LevelStartPlacesItsEnemiesFacingTheHero() {
        var level = BattleScene.Level(LevelType.Level_Normal_Type);
        GameZone.Instance.Enemies.Clear();
        level.StartLevel(1001);
        EngineHost.Run(2);
        // The two enemies start with 100 and 80 health, and both target the hero.
        Assert.Equal(new[] { 100f, 80f }, GameZone.Instance.Enemies.ConvertAll(e => e.BlackBoard.Health));
        Assert.All(GameZone.Instance.Enemies, e => Assert.Same(level.GetHero(), e.BlackBoard.VisibleTarget));
    }

    // Level 1001's switch points and TriggerFinish condition lead the HUD's arrow.
    [Fact]
    public void LevelStartLeadsTheArrowThroughItsSwitches() {
        var level = BattleScene.Level(LevelType.Level_Boss_type);
        level.StartLevel(1001);
        var ui = BattleScene.Start();
        var direct = BattleScene.Obj(ui, "NormalEffect/direct");
        System.Func<string> arrow = () => direct.activeSelf + " " + BattleScene.Text(ui, "NormalEffect/direct/Label") + " " + System.MathF.Round(direct.transform.eulerAngles.z);
        // The level is created as a boss level, but after StartLevel it reports the normal type.
        // The arrow points to the first switch, 30 m away at an angle of 0.
        Assert.Equal((LevelType.Level_Normal_Type, "占领据点", "True 30m 0"), (level.GetLevelType(), ui.lblLevelTarget.text, arrow()));
        LevelSwitchMgr.Instance.GetLevelSwitchByID(1).finished = true;
        EngineHost.Step();
        // Finishing switch 1 turns the arrow to 315 degrees, pointing 42 m away.
        Assert.Equal("True 42m 315", arrow());
        LevelSwitchMgr.Instance.GetLevelSwitchByID(2).finished = true;
        EngineHost.Step();
        // Once switch 2 is finished, the arrow is hidden.
        Assert.False(direct.activeSelf);

        var victory = level.GetPlayMode().GetComponent<CustomVictoryComp>(ModeComponentType.COMP_VICTORY);
        victory.curCondition = new VictoryCondition { id = VictoryConditionType.KillEnemyNumber, param = new[] { "5" } };
        Messenger.Broadcast("MSG_BATTLEUI_INITED");
        // A kill-count condition with a parameter of 5 shows "5" after the UI-inited message, and
        // the arrow stays hidden.
        Assert.Equal(("5", false), (BattleScene.Text(ui, "WinConditionPanel/KillNumber/Label"), direct.activeSelf));
    }
}
