/*
 * Checks the event centre and the Christmas points exchange against a fake game server and local
 * storage. Center disposes any previous singleton and gives a new OperateCenter an event list at
 * the fixed time Now. Serve registers the event details the server returns, and Open passes them
 * to the exchange manager through an info request. Restart shows what survives in local storage,
 * and ItemMgr counts show what event changes clear or grant.
 */
using System.Linq;
using Net.HttpHelper;
using tf;
using Xunit;
using Btn = SorceExchangeMag.ItemBtnType;
using Mission = StorageLevelRewardActionModel.MissionState;

public class EventCenterTests : GameTest {
    /// <summary>
    /// The fixed server time. Active's default window of Now − 10 to Now + 10 makes an event
    /// running unless a test passes other bounds.
    /// </summary>
    const uint Now = 1000;

    static CSGetActiveCenterRes.ActiveInfo Active(int id, EnmActiveType type, uint start = Now - 10, uint end = Now + 10, int element = 0) {
        var info = new CSGetActiveCenterRes.ActiveInfo { id = id, type = (int)type, name = "圣诞活动", rule = "规则", start_timestamp = start, end_timestamp = end };
        // An element id adds one collect element, which GetCollectNetItem later returns for that
        // event type.
        if (element != 0) info.element_info.Add(new CSGetActiveCenterRes.CollectElementInfo { id = element });
        return info;
    }

    static OperateCenter Center(params CSGetActiveCenterRes.ActiveInfo[] actives) {
        // Disposing the old singleton first stops an earlier centre from still reacting to
        // broadcasts, such as purchases, which a disposed centre ignores in the money test.
        OperateCenter.Instance?.Dispose();
        var center = new OperateCenter();
        var data = new CSGetActiveCenterRes();
        data.active_info_list.AddRange(actives);
        center.SetActiveCenter(data, Now);
        return center;
    }

    /// <summary>
    /// Stores the unlocked level count as a string. Both the share event and the unlock task read
    /// progress from it.
    /// </summary>
    static void SetUnlocked(int num) {
        var model = LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_LevelUnlockNum);
        model.SaveValue = num.ToString();
        model.Save();
    }

    static int Num(int id) => ItemMgr.Instance.GetItemNum(id);
    static GoodsInfo Item(int id, int num, GoodsFactory.Types type = GoodsFactory.Types.TFire_Item) => new GoodsInfo { goods_type = (int)type, goods_id = id, goods_num = num };

    /// <summary>
    /// rest sets both the remaining and the total exchange count. A rest of 0 shows as unlimited in
    /// the exchange list.
    /// </summary>
    static CollectActiveInfo.ExchangeInfo Exchange(int id, int cost, GoodsInfo goods, int rest = 0) {
        var e = new CollectActiveInfo.ExchangeInfo { id = id, rest_exchange_num = rest, total_exchange_num = rest };
        e.cost_element_list.Add(Item(2101, cost));
        e.goods_list.Add(goods);
        return e;
    }

    // A running Christmas event on the server: kill and unlock tasks; an item and a phone for points.
    public static SorceExchangeMag Open(int id) {
        var info = Serve(id);
        Center(Active(id, EnmActiveType.EnmActiveTypeChristmas));
        var mag = SorceExchangeMag.Ins;
        mag.init();
        Assert.True(mag.IsOpen());
        // OnNetInfo handles the reply and builds the task and exchange lists that the tests read.
        HH.SendMsg(CSCmdType.CS_GET_ACTIVE_INFO_REQ, new CSGetActiveInfoReq { active_type = info.active_type }, m => mag.OnNetInfo(m.Body<CSGetActiveInfoRes>()));
        return mag;
    }

    // The server's details of that event.
    public static CSGetActiveInfoRes Serve(int id) {
        var info = new CSGetActiveInfoRes { active_type = (int)EnmActiveType.EnmActiveTypeChristmas,
            timed_challenge_info = new TimedChallengeActiveInfo { active_id = id }, colle_active_info = new CollectActiveInfo { active_id = id } };
        // Task 1 needs 2 kills and pays 50 of item 2101, the same points the exchanges cost. Task
        // 2 needs 3 unlocked levels.
        info.timed_challenge_info.timed_challenge_reward_list.Add(new TimedChallengeRewardInfo { challenge_id = 1, challenge_type = (int)SorceExchangeMag.TaskType.Kill,
            number = 2, challenge_desc = "击杀2个敌人", goods_type = (int)GoodsFactory.Types.TFire_Item, goods_id = 2101, goods_num = 50 });
        info.timed_challenge_info.timed_challenge_reward_list.Add(new TimedChallengeRewardInfo { challenge_id = 2, challenge_type = (int)SorceExchangeMag.TaskType.Player,
            number = 3, challenge_desc = "解锁3关", goods_type = (int)GoodsFactory.Types.TFire_Item, goods_id = 1002, goods_num = 1 });
        // Exchange 0 gives two of item 1001 for 30 points with no limit. Exchange 1 gives one real
        // prize for 40 points, once only.
        info.colle_active_info.exchange_info.Add(Exchange(0, 30, Item(1001, 2)));
        info.colle_active_info.exchange_info.Add(Exchange(1, 40, Item(3001, 1, GoodsFactory.Types.TFire_TrueItem), 1));
        // The fake server keeps these details to answer info requests and to judge claims.
        GameServer.SetActive(info);
        return info;
    }

    [Fact]
    public void OnlyRunningEventsAreListed() {
        var running = Active(1, EnmActiveType.EnmActiveCollect);
        // Ids 2 and 3 sit exactly on the window edges (ending at Now and starting at Now), and
        // neither is listed.
        var ended = Active(2, EnmActiveType.ACTIVE_TYPE_DOUBLE, Now - 20, Now);
        var data = new CSGetActiveCenterRes();
        data.active_info_list.AddRange(new[] { running, ended, Active(3, EnmActiveType.ACTIVE_TYPE_PERMENANT, Now, Now + 20), Active(4, EnmActiveType.SHARE) });
        var center = Center();
        center.SetActiveCenter(data, Now);
        Assert.Equal(new[] { running }, center.GetDuringActives());
        Assert.Same(running, center.GetDuringActive(EnmActiveType.EnmActiveCollect));
        Assert.Null(center.GetDuringActive(EnmActiveType.ACTIVE_TYPE_DOUBLE));
        Assert.True(center.ActiveIsDuring(EnmActiveType.EnmActiveCollect) && center.HaveDuringActive());
        Assert.False(center.ActiveIsDuring(EnmActiveType.SHARE));

        SetUnlocked(2);
        center.SetActiveCenter(data, Now);
        // Sending the list again after two levels are unlocked brings in the share event. At Now +
        // 20 every window has passed.
        Assert.True(center.ActiveIsDuring(EnmActiveType.SHARE));
        center.SetActiveCenter(data, Now + 20);
        Assert.False(center.HaveDuringActive());
    }

    [Fact]
    public void CollectItemsAndTreasureChestClearOnNewEventId() {
        ItemMgr.Instance.AddItem(2102, 5);
        ItemMgr.Instance.AddItem(2005, 2);
        // A new collect event id and a treasure event clear the items 2102 and 2005 held before.
        var center = Center(Active(7, EnmActiveType.EnmActiveCollect, element: 2102), Active(20, EnmActiveType.ACTIVE_TYPE_TREASURE));
        Assert.Equal((0, 0), (Num(2102), Num(2005)));
        Assert.Equal(2102, center.GetCollectNetItem(EnmActiveType.EnmActiveCollect).Single().id);
        Assert.Empty(center.GetCollectNetItem(EnmActiveType.ACTIVE_TYPE_TREASURE));

        ItemMgr.Instance.AddItem(2102, 3);
        ItemMgr.Instance.AddItem(2005, 1);
        // After a restart the same ids keep the counts, and only the new ids 8 and 21 clear them,
        // so the last seen ids are stored.
        Restart();
        Center(Active(7, EnmActiveType.EnmActiveCollect, element: 2102), Active(20, EnmActiveType.ACTIVE_TYPE_TREASURE));
        Assert.Equal((3, 1), (Num(2102), Num(2005)));
        Center(Active(8, EnmActiveType.EnmActiveCollect, element: 2102), Active(21, EnmActiveType.ACTIVE_TYPE_TREASURE));
        Assert.Equal((0, 0), (Num(2102), Num(2005)));
    }

    [Fact]
    public void ActivitySaveDataReadsBack() {
        var center = Center();
        var checkin = new CSGetActiveInfoRes { active_type = (int)EnmActiveType.EnmActiveCheckIn, state = 1, checkin_info = new CheckinActiveInfo { active_id = 40 } };
        checkin.checkin_info.checkin_goods_info_list.Add(new CheckinGoodsInfo { days = 1 });
        checkin.checkin_info.checkin_goods_info_list.Add(new CheckinGoodsInfo { days = 2 });
        // Values saved before the check-in info arrives read back as 0 and empty after
        // SetActiveInfo. Values saved afterwards survive a restart.
        center.SetCheckinActiveSaveCounts(3);
        center.SetCheckinActiveSaveTimes(900);
        center.SetActiveInfo(checkin, Now);
        Assert.Equal((0, ""), ((int)center.GetCheckinActiveSaveCounts(), center.GetCheckinActiveSaveTimes()));
        Assert.Equal(0, (int)center.GetActiveInfoSaveMissionState(40, 2));
        center.SetCheckinActiveSaveCounts(2);
        center.SetCheckinActiveSaveTimes(Now);
        Restart();
        center = Center();
        center.SetActiveInfo(checkin, Now);
        Assert.Equal((2, "1000"), ((int)center.GetCheckinActiveSaveCounts(), center.GetCheckinActiveSaveTimes()));

        var combat = new CSGetActiveInfoRes { active_type = (int)EnmActiveType.EnmActiveCombat, state = 1, timed_challenge_info = new TimedChallengeActiveInfo { active_id = 50 } };
        foreach (var (id, type) in new[] { (5, EnmActiveType.EnmActiveCombat), (6, EnmActiveType.EnmActiveRanking), (7, EnmActiveType.EnmActiveCombat) })
            combat.timed_challenge_info.timed_challenge_reward_list.Add(new TimedChallengeRewardInfo { challenge_id = id, challenge_type = (int)type });
        // The combat completion is added once before and once after the info arrives, yet both
        // combat challenges read 4 and the ranking one reads 2.
        center.AddChallengeSaveMissionComplate(50, 4, EnmActiveType.EnmActiveCombat);
        center.SetActiveInfo(combat, Now);
        center.AddChallengeSaveMissionComplate(50, 4, EnmActiveType.EnmActiveCombat);
        center.AddActiveInfoSaveMissionComplate(50, 6, 2);
        Assert.Equal(new[] { 4, 2, 4 }, new[] { 5, 6, 7 }.Select(m => (int)center.GetActionInfoSaveMissionComplate(50, m)));
        Assert.Equal(50, center.TimedChallengeActiveId);

        var collect = new CSGetActiveInfoRes { active_type = (int)EnmActiveType.EnmActiveCollect, state = 1, colle_active_info = new CollectActiveInfo { active_id = 60 } };
        collect.colle_active_info.exchange_info.Add(Exchange(1, 3, Item(1001, 1)));
        collect.colle_active_info.exchange_info.Add(Exchange(2, 10, Item(1001, 1)));
        // With 5 points, exchange 1 (cost 3) can be claimed and exchange 2 (cost 10) cannot. After
        // 1 is marked as claimed and 5 more points are added, 1 stays claimed and 2 becomes
        // claimable.
        ItemMgr.Instance.AddItem(2101, 5);
        center.SetActiveInfo(collect, Now);
        Assert.Equal(new[] { (int)Mission.CanGet, (int)Mission.NoGet }, new[] { 1, 2 }.Select(m => (int)center.GetActiveInfoSaveMissionState(60, m)));
        center.SetActiveInfoSaveMissionState(60, 1, 1, Mission.GetData);
        ItemMgr.Instance.AddItem(2101, 5);
        center.SetActiveInfo(collect, Now);
        Assert.Equal(new[] { (int)Mission.GetData, (int)Mission.CanGet }, new[] { 1, 2 }.Select(m => (int)center.GetActiveInfoSaveMissionState(60, m)));
    }

    [Fact]
    public void DollarPurchasesAddToRunningMoneyEvents() {
        var center = Center(Active(30, EnmActiveType.EnmActiveInvestment), Active(31, EnmActiveType.EnmActiveTypeRecharge));
        // Two successful purchases and one failed one leave 0.99 on both money events.
        Messenger.Broadcast("MSG_BUY_CALLBACK", 101, true);
        Messenger.Broadcast("MSG_BUY_CALLBACK", 102, true);
        Messenger.Broadcast("MSG_BUY_CALLBACK", 101, false);
        Assert.Equal((0.99f, 0.99f), (center.MoneyFlyCount(30), center.MoneyFlyCount(31)));
        // After Dispose a purchase is no longer added, and the stored 0.99 reads back after a
        // restart.
        center.Dispose();
        Messenger.Broadcast("MSG_BUY_CALLBACK", 101, true);
        Restart();
        Assert.Equal(0.99f, (float)LocalStorageMgr.Instance.GetLocalData<StorageActiveMoneyModel>(GoodsFactory.Types.TFire_ActiveCostMoney).GetLocalData(30).MoneyFly);
    }

    [Fact]
    public void TasksCountAndStayClaimed() {
        var mag = Open(70);
        var task = mag.m_listTaskInfoData[0].m_uiItemdata;
        // The task shows its description, the item icon, the reward text and 0/2 progress.
        Assert.Equal(("击杀2个敌人", "item_2101", "圣诞积分x50", "0/2"), (task.m_tConNameV, task.m_sIcoV, task.m_tTaskConV, task.m_tCurProgressV));
        Assert.False(mag.IsDot());
        // One kill leaves both tasks unfinished. A second kill and three unlocked levels complete
        // both and raise the red dot.
        mag.AddTaskIntegral(SorceExchangeMag.TaskType.Kill);
        Assert.Equal((Btn.Unfinished0, Btn.Unfinished0), (mag.IsTask(1), mag.IsTask(2)));
        mag.AddTaskIntegral(SorceExchangeMag.TaskType.Kill);
        SetUnlocked(3);
        Assert.Equal((Btn.HasBeenCompleted1, Btn.HasBeenCompleted1), (mag.IsTask(1), mag.IsTask(2)));
        Assert.True(mag.IsDot());
        mag.GetTaskReward(1);
        Assert.Equal(50, Num(2101));

        // After a restart the claim is remembered and no points are paid again. With no running
        // event, a further kill is not counted, and kill progress stays at 2.
        Restart();
        mag = Open(70);
        Assert.Equal(Btn.HaveReceive2, mag.IsTask(1));
        Assert.Equal(50, Num(2101));
        Center();
        mag.AddTaskIntegral(SorceExchangeMag.TaskType.Kill);
        Assert.Equal(2f, (float)mag.GetTaskIntegral(SorceExchangeMag.TaskType.Kill));
    }

    [Fact]
    public void PointsExchangeForItemsAndPrizes() {
        var mag = Open(80);
        var item = mag.m_listIntegralInfoData[0].m_uiItemdata;
        // The first exchange has a rest of 0, so it shows as unlimited.
        Assert.Equal(("item_1001", "x30", "医疗包x2", "剩余无限/0"), (item.m_sIcoV, item.m_tConV, item.m_tNameV, item.m_tResidueV));
        Assert.Equal(Btn.Unfinished0, mag.IsIntegral(0));
        ItemMgr.Instance.AddItem(2101, 100);
        Assert.Equal(Btn.HasBeenCompleted1, mag.IsIntegral(0));
        int calls = 0;
        // Exchange 0 takes 30 of the 100 points, pays two of item 1001 and runs the callback once.
        mag.GetIntegralReward(0, () => calls++);
        Assert.Equal((2, 70, 1, Btn.HaveReceive2), (Num(1001), Num(2101), calls, mag.IsIntegral(0)));

        // Exchange 1 takes 40 (70 → 30), uploads a record and uses its only exchange. A third
        // attempt is refused by the server with no points taken and no callback, and the return
        // code shows in the tip.
        mag.GetIntegralReward(1, () => calls++);
        Assert.Equal((30, 2, Btn.HaveReceive2), (Num(2101), calls, mag.IsIntegral(1)));
        Assert.Equal("剩余0/1", mag.GetIntegralInfodata(1).m_uiItemdata.m_tResidueV);
        Assert.Equal("圣诞活动:手机", GameServer.Uploads.Last().content);
        mag.GetIntegralReward(1, () => calls++);
        Assert.Equal((30, 2), (Num(2101), calls));
        Assert.Contains(GameServer.RetNoneLeft.ToString(), TipMgr.Instance.TipText);

        // A new event id clears the 30 points left.
        Open(81);
        Assert.Equal(0, Num(2101));

        // Claims go by reward id, not list position: id 5 at position 1 still costs 40 and is
        // marked as claimed.
        var shifted = Serve(82);                                    // reward ids that are not list positions
        shifted.colle_active_info.exchange_info[1].id = 5;
        Center(Active(82, EnmActiveType.EnmActiveTypeChristmas));
        Assert.True(mag.IsOpen());
        mag.OnNetInfo(shifted);
        ItemMgr.Instance.AddItem(2101, 40);
        mag.GetIntegralReward(5, () => calls++);
        Assert.Equal((0, 3, Btn.HaveReceive2), (Num(2101), calls, mag.IsIntegral(5)));
    }
}
