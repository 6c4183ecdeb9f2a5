/*
 * Checks the text each DataStatistics report leaves in ZennebexDataAnalyse.Events. The constructor
 * empties that list and calls Init, so every test starts with no events; Last turns the newest
 * event into "key:value,value" for a single string comparison. Some reports depend on static
 * fields set beforehand (recordTime, moneyType, changeType, obtainType, IsPay), on the
 * unlocked-level value in local storage, or on messages broadcast through Messenger.
 */
using System.Linq;
using LevelStateMechine;
using UnityEngine;
using Xunit;

public class AnalyticsTests : GameTest {
    public AnalyticsTests() {
        ZennebexDataAnalyse.Events.Clear();
        DataStatistics.Instance.Init();
    }

    /// <summary>
    /// Joins the values in the order the event's Value dictionary gives them, and returns null when
    /// nothing has been recorded.
    /// </summary>
    static string Last() {
        if (ZennebexDataAnalyse.Events.Count == 0) return null;
        var e = ZennebexDataAnalyse.Events.Last();
        return e.Key + ":" + string.Join(",", e.Value.Values);
    }

    /// <summary>
    /// Writes the value as a string into the storage model read through
    /// GoodsFactory.Types.TFire_LevelUnlockNum.
    /// </summary>
    static void Unlock(string levels) {
        LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_LevelUnlockNum).SaveValue = levels;
    }

    [Fact]
    public void ReportsCarryTheirData() {
        // Ten seconds pass in half-second steps, and recordTime is set to 4 afterwards, so the Win
        // and PVP Quit reports carry 6 and the Enter report carries 0.
        EngineHost.RunSeconds(10, 0.5f);
        DataStatistics.recordTime = 4;
        DataStatistics.StatisticsMainWindowEnter();
        Assert.Equal("Level_progress:mainUI", Last());
        DataStatistics.StatisticsChapterState(ChapterState.Enter, 1001);
        Assert.Equal("Level_progress:Enter,1001,0", Last());
        DataStatistics.StatisticsChapterState(ChapterState.Win, 1001);
        Assert.Equal("Level_progress:Win,1001,6", Last());
        DataStatistics.StatisticsPvpInfor(PvpState.Win, 120, 7, 2);
        Assert.Equal("PVP:Win,120,7_2", Last());
        DataStatistics.StatisticsPvpEnter(ChapterState.Quit);
        Assert.Equal("PVP:Quit,6", Last());
        DataStatistics.StatisticsBuyGun("AK", 3, 2);
        Assert.Equal("get_gun:AK,3,2", Last());
        DataStatistics.StatisticsStrengthGun("AK", 4, StrenghtType.Gold);
        Assert.Equal("strengthen_gun:AK,4,Gold", Last());
        DataStatistics.StatisticsUpstartGun("AK", 5, StrenghtType.Diamond);
        Assert.Equal("Rising_gun:AK,5,Diamond", Last());
        DataStatistics.StatisticsBuyPoint("gift", 3);
        Assert.Equal("buy_paypoint:gift,3,Non", Last());
        DataStatistics.StatisticsGuideChange(4);
        Assert.Equal("guide:4", Last());
        DataStatistics.StatisticsPayTime("wifi", "card", "12");
        Assert.Equal("paytime:wifi,card,12", Last());
        DataStatistics.StatisticsCdkey(new[] {
            new GoodsFactory.GoodsStandard { GoodsID = 3, Number = 10 },
            new GoodsFactory.GoodsStandard { GoodsID = 5, Number = 1 } });
        // Each goods entry is written as id:number followed by a semicolon, the last one too.
        Assert.Equal("Cdkey:3:10;5:1;", Last());
        DataStatistics.StatisticsBossChallenge(ChapterState.Lose, 1002);
        Assert.Equal("bosschallenge:1002,Lose", Last());
        DataStatistics.StatistcsPVP_Battle("team", ChapterState.Win, "30");
        Assert.Equal("pvp_battle:team,Win,30", Last());
        DataStatistics.StatistcsUI_Exchange("7", false, "1001");
        Assert.Equal("ui_exchange:7,yes,1001", Last());
        DataStatistics.StatistcsClientLog("boot");
        Assert.Equal("client_log:boot", Last());
        // StatisticsClikButton and StatisticsItemChange are expected to record nothing, so the
        // count is compared before and after them.
        var count = ZennebexDataAnalyse.Events.Count;
        DataStatistics.StatisticsClikButton("shop");
        DataStatistics.StatisticsItemChange(1, 2);
        Assert.Equal(count, ZennebexDataAnalyse.Events.Count);
    }

    [Fact]
    public void MoneyChangeNamesGunChangesAndResetsTheType() {
        // These three statics feed the next report: the change is named "BuyGun_AK", and
        // afterwards changeType is back to None, so the following report shows only "None".
        DataStatistics.moneyType = MoneyType.Diamond;
        DataStatistics.changeType = ChangeType.BuyGun;
        DataStatistics.changeItemName = "AK";
        DataStatistics.StatisticsMoneyChange(-50);
        Assert.Equal("money_change:Diamond,-50,BuyGun_AK", Last());
        Assert.Equal(ChangeType.None, DataStatistics.changeType);
        DataStatistics.StatisticsMoneyChange(20);
        Assert.Equal("money_change:Diamond,20,None", Last());
    }

    [Fact]
    public void LuanDouByLevelType() {
        // Each level type is expected to give a different shape: melee gives type, result and the
        // count 9; escape gives "chiji" and the result without the count; PVP gives only the type
        // name.
        DataStatistics.StatisticsLuanDou(LevelType.Level_Melee_type, ClearanceType.Win, 9);
        Assert.Equal("luandou:Level_Melee_type,Win,9", Last());
        DataStatistics.StatisticsLuanDou(LevelType.Level_Escape_Type, ClearanceType.Lose, 9);
        Assert.Equal("luandou:chiji,Lose", Last());
        DataStatistics.StatisticsLuanDou(LevelType.Level_PVP_Type, ClearanceType.Win, 9);
        Assert.Equal("luandou:Level_PVP_Type", Last());
    }

    [Fact]
    public void PayFlagComesFromCurrencyAndStays() {
        // TotalCostRMB of 6 turns IsPay on, and it stays True after the cost is reset to 0, so the
        // final report still shows True.
        DataStatistics.IsPay = false;
        CurrencyMgr.Instance.TotalCostRMB = 0;
        DataStatistics.StatisticsSeekTreasure(ChapterState.Enter, 2);
        Assert.Equal("Seek_treasure:Enter,2,False", Last());
        CurrencyMgr.Instance.TotalCostRMB = 6;
        DataStatistics.StatisticsSeekTreasure(ChapterState.Win, 3);
        CurrencyMgr.Instance.TotalCostRMB = 0;
        DataStatistics.StatisticsSeekTreasure(ChapterState.Win, 3);
        Assert.Equal("Seek_treasure:Win,3,True", Last());
    }

    [Fact]
    public void HighestUnlockedLevelOrZero() {
        // With nothing unlocked both reports show 0, and obtainType is reset to None after the gun
        // report.
        DataStatistics.obtainType = ObtainType.Buy;
        DataStatistics.StatisticsGun("AK");
        Assert.Equal("gun:AK,Buy,0", Last());
        Assert.Equal(ObtainType.None, DataStatistics.obtainType);
        DataStatistics.StatisticsActivityButton("sign");
        Assert.Equal("activity_button:sign,0", Last());
        // The test expects an unlock value of "5" to be reported as 1003 and "1" as 1001.
        Unlock("5");
        DataStatistics.StatisticsGun("AK");
        Assert.Equal("gun:AK,None,1003", Last());
        Unlock("1");
        DataStatistics.StatisticsActivityButton("sign");
        Assert.Equal("activity_button:sign,1001", Last());
    }

    [Fact]
    public void WavesReportedUntilDispose() {
        // LevelSys supplies CurLevelID, and with recordTime 0 after three seconds each wave report
        // carries 3.
        var level = new GameObject("level").AddComponent<LevelSys>();
        level.CurLevelID = 1001;
        DataStatistics.recordTime = 0;
        EngineHost.RunSeconds(3, 0.5f);
        // The wave part of "1001_n" is expected to be one more than the second argument: 0 gives
        // _1 and 1 gives _2.
        Messenger.Broadcast("MSG_LEVEL_TRIGGER_DONE", 1, 0, 1);
        Assert.Equal("Level_progress2:Born,1001_1,3", Last());
        Messenger.Broadcast("MSG_LEVEL_TRIGGER_DONE_SCRIPT", 1, 1, 1);
        Assert.Equal("Level_progress2:Born,1001_2,3", Last());
        Messenger.Broadcast("MSG_LEVEL_BATCH_OVER", 1, 1);
        Assert.Equal("Level_progress2:Death,1001_2,3", Last());
        level.CurLevelID = 1002;
        Messenger.Broadcast("MSG_LEVEL_BATCH_OVER", 1, 2);
        // With the level id changed to 1002, the batch-over message is expected to add no event.
        Assert.Equal(3, ZennebexDataAnalyse.Events.Count);
        level.CurLevelID = 1001;
        // After Dispose the same message, now with id 1001 again, still adds nothing, so the count
        // stays at 3.
        DataStatistics.Instance.Dispose();
        Messenger.Broadcast("MSG_LEVEL_BATCH_OVER", 1, 2);
        Assert.Equal(3, ZennebexDataAnalyse.Events.Count);
    }
}
