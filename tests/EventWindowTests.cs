/*
 * Drives the exchange and notice windows the way the UI framework does, by sending OnClick to
 * objects, and reads the shown window back from UIManager. The exchange test reuses
 * EventCenterTests.Open for its event data. It checks tab switching, claims, the rule popup,
 * closing, and reopening through a registered mode. The notice test checks that a notice is shown
 * once and that its close callback fires once.
 */
using tf;
using UnityEngine;
using Xunit;

public class EventWindowTests : GameTest {
    // As NGUI does: the touched object gets the OnClick message.
    static void Click(GameObject go) => go.SendMessage("OnClick");
    /// <summary>
    /// Returns the first window of this type under UIManager. Windows appear one engine step after
    /// they are asked for.
    /// </summary>
    static T Shown<T>() where T : UIBase => UIManager.Instance.GetComponentInChildren<T>();

    [Fact]
    public void ExchangeWindowOpensAndAnswersClicks() {
        var mag = EventCenterTests.Open(100);
        ItemMgr.Instance.AddItem(2101, 5);
        mag.AddTaskIntegral(SorceExchangeMag.TaskType.Kill);
        mag.AddTaskIntegral(SorceExchangeMag.TaskType.Kill);
        HallSys.Instance.GetUIMainMenu().isShowEff(false);
        mag.ShowUi();
        EngineHost.Step();
        var w = Shown<UISorceExchangeInfo>();
        // Two kills complete task 1, and the five added points show as x5.
        Assert.Equal((2, 2, "x5"), (w.m_lisTaskItem.Count, w.m_lisIntegralItem.Count, w.m_tActiveIntegral.text));
        var task = w.m_lisTaskItem[0];
        Assert.Equal(("击杀2个敌人", "2/2", "领取"), (task.m_tConName.text, task.m_tCurProgress.text, task.m_tState.text));
        Assert.Equal(("医疗包x2", "剩余无限/0"), (w.m_lisIntegralItem[0].m_tName.text, w.m_lisIntegralItem[0].m_tResidue.text));

        Click(w.m_bIntegral.gameObject);
        Assert.True(w.m_integralInfo.activeSelf && w.m_integralbg.gameObject.activeSelf && !w.m_taskInfo.activeSelf);
        Click(w.m_bTask.gameObject);
        Assert.True(w.m_taskInfo.activeSelf && !w.m_integralInfo.activeSelf && !w.m_IntegralicoBg.activeSelf);

        // Task 2 is unfinished, so its click changes nothing, and item 1002 stays at 0. Claiming
        // task 1 adds 50 points (x55).
        Click(w.m_lisTaskItem[1].m_bReceive);
        Click(task.m_bReceive);
        Assert.Equal(("x55", "已领取", "未完成", 0), (w.m_tActiveIntegral.text, task.m_tState.text, w.m_lisTaskItem[1].m_tState.text, ItemMgr.Instance.GetItemNum(1002)));
        // Exchange 0 takes 30 (55 → 25) and pays two of item 1001. Exchange 1 costs 40, more than
        // the 25 left, so its click is refused.
        Click(w.m_lisIntegralItem[0].m_bIntegral);
        Click(w.m_lisIntegralItem[1].m_bIntegral);
        Assert.Equal(("x25", "已领取", 2), (w.m_tActiveIntegral.text, w.m_lisIntegralItem[0].m_tState.text, ItemMgr.Instance.GetItemNum(1001)));

        Click(w.m_bRules.gameObject);
        EngineHost.Step();
        var rule = Shown<UIRule>();
        Assert.Equal(("活动规则", "规则"), (rule.lblTitle.text, rule.lblContent.text));
        // Closing turns the main menu effect back on after it was turned off earlier, hides the
        // window and destroys it by the next step.
        Click(w.m_bClose.gameObject);
        Assert.True(HallSys.Instance.GetUIMainMenu().m_showEff);
        Assert.False(w.gameObject.activeSelf);
        EngineHost.Step();
        Assert.True(w == null);

        var mode = new ActiveSorceExchangeMode();
        // Opening again through a registered mode shows the claim still kept, and hiding the mode
        // hides the window.
        UIActiveMgr.Instance.Register(EnmActiveType.EnmActiveTypeChristmas, mode);
        mag.ShowUi();
        EngineHost.Step();
        var again = Shown<UISorceExchangeInfo>();
        Assert.Equal("已领取", again.m_lisTaskItem[0].m_tState.text);
        mode.Hide();
        Assert.False(again.gameObject.activeSelf);
    }

    [Fact]
    public void NoticeShowsOnceAndCloses() {
        var mgr = GameNoticeMgr.Instance;
        HallSys.Instance.noticeInfo = new NoticeInfo { content = "今晚维护" };
        int closed = 0;
        mgr.m_Close = () => closed++;
        // The notice takes its text from HallSys and clears it there, so a second load adds no
        // second window.
        mgr.LoadUI();
        EngineHost.Step();
        var notice = Shown<UIGameNotice>();
        Assert.Equal(("今晚维护", true), (notice.lblContent.text, mgr.m_Activation));
        Assert.Null(HallSys.Instance.noticeInfo);
        mgr.LoadUI();
        EngineHost.Step();
        Assert.Single(UIManager.Instance.GetComponentsInChildren<UIGameNotice>(true));

        // Closing runs the callback once, clears it and hides the notice, which is destroyed
        // within 20 s.
        Click(notice.btnclose);
        Assert.Equal((1, false, false), (closed, mgr.m_Activation, notice.gameObject.activeSelf));
        Assert.Null(mgr.m_Close);
        EngineHost.RunSeconds(20);
        Assert.True(notice == null);
    }
}
