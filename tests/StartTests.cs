using System;
using tf;
using UnityEngine;
using Xunit;

public class StartTests : GameTest {
    [Fact]
    public void HallStartListsTheServersEventsAndShowsItsNotice() {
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

    [Fact]
    public void LevelStartPlacesItsEnemiesFacingTheHero() {
        DataStatistics.Instance.Init();
        var level = BattleScene.Level(LevelType.Level_Normal_Type);
        GameZone.Instance.Enemies.Clear();
        level.StartLevel(1001);
        EngineHost.Run(2);
        Assert.Equal(new[] { 100f, 80f }, GameZone.Instance.Enemies.ConvertAll(e => e.BlackBoard.Health));
        Assert.All(GameZone.Instance.Enemies, e => Assert.Same(level.GetHero(), e.BlackBoard.VisibleTarget));
    }
}
