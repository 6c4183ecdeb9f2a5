/*
 * Drives the score-exchange activity window. Show stores the server reply, rebuilds the manager's
 * task and exchange lists from it through Init, and either reuses the open window or loads the
 * prefab first. Button listeners are attached when the prefab loads and removed in Close, which
 * also drops the window so the next Show loads it again. Claim clicks go through SorceExchangeMag,
 * and the Refresh methods then re-evaluate entry states, push them into the window and update the
 * score count.
 */
using UnityEngine;

public class ActiveSorceExchangeMode : IActiveMode {
    private UISorceExchangeInfo m_window;

    private tf.CSGetActiveInfoRes m_activeData;
    private StorageSorceExchangeRecordModel m_storageModel;
    private SorceExchangeMag m_mgr;

    public ActiveSorceExchangeMode() { }

    /// <summary>
    /// On reuse, Init runs again before RefreshUI, so the rows shown come from this reply and not
    /// the previous one.
    /// </summary>
    public void Show(tf.CSGetActiveInfoRes activeData) {
        m_activeData = activeData;
        m_mgr = SorceExchangeMag.Ins;
        m_storageModel = LocalStorageMgr.Instance.GetLocalData<StorageSorceExchangeRecordModel>(GoodsFactory.Types.TFire_ActiveSorceExchange);
        if (m_window != null) {
            m_window.gameObject.SetActive(true);
            Init();
            RefreshUI(activeData);
        } else {
            UIManager.Instance.LoadUI("UI/Prefab/ActiveSorceExchangeInfo", OnLoadExchangeInfo);
        }
    }

    /// <summary>
    /// Runs when the asynchronous prefab load finishes. Init must come before RefreshUI because the
    /// refresh pushes states into the rows that Init creates.
    /// </summary>
    private void OnLoadExchangeInfo(UIBase obj) {
        m_window = obj as UISorceExchangeInfo;
        Init();
        AddListener();
        RefreshUI(m_activeData);
    }

    private void AddListener() {
        UIEventListener.Get(m_window.m_bTask.gameObject).onClick += ResponseBTask;
        UIEventListener.Get(m_window.m_bIntegral.gameObject).onClick += ResponseBIntegral;
        UIEventListener.Get(m_window.m_bRules.gameObject).onClick += ResponseBRules;
        UIEventListener.Get(m_window.m_bClose.gameObject).onClick += ResponseBClose;
    }

    private void RemoveListener() {
        UIEventListener.Get(m_window.m_bTask.gameObject).onClick -= ResponseBTask;
        UIEventListener.Get(m_window.m_bIntegral.gameObject).onClick -= ResponseBIntegral;
        UIEventListener.Get(m_window.m_bRules.gameObject).onClick -= ResponseBRules;
        UIEventListener.Get(m_window.m_bClose.gameObject).onClick -= ResponseBClose;
    }

    /// <summary>
    /// Listeners are removed before the window closes and the field is nulled, so a later Show
    /// takes the load path and attaches them again.
    /// </summary>
    public void Close() {
        if (m_window != null) {
            HallSys.Instance.GetUIMainMenu().isShowEff(true);
            RemoveListener();
            m_window.Close();
            m_window = null;
        }
    }

    /// <summary>
    /// Keeps the window object for reuse but clears the stored reply. It does nothing when either
    /// one is already missing.
    /// </summary>
    public void Hide() {
        if (m_window && m_activeData!=null) {
            m_window.gameObject.SetActive(false);
                m_activeData = null;
        }
    }

    /// <summary>
    /// The manager takes the reply first because CreateIntegral and CreateTask read the lists that
    /// OnNetInfo fills.
    /// </summary>
    public void Init() {
        m_mgr.OnNetInfo(m_activeData);
        InitIntegral();
        InitTask();
    }

    public void InitIntegral() {
        m_window.CreateIntegral(m_mgr.m_listIntegralInfoData);
        for (int i = 0; i < m_window.m_lisIntegralItem.Count; i++) {
            int id = m_window.m_lisIntegralItem[i].m_id;
            // id is copied on each iteration because the loop variable i is one variable shared by
            // every lambda, and capturing i would give every button the final index.
            UIEventListener.Get(m_window.m_lisIntegralItem[i].m_bIntegral).onClick += (go) => { ResponseIntegral(go, id); };
        }
    }

    public void InitTask() {
        m_window.CreateTask(m_mgr.m_listTaskInfoData);
        for (int i = 0; i < m_window.m_lisTaskItem.Count; i++) {
            int id = m_window.m_lisTaskItem[i].m_id;
            UIEventListener.Get(m_window.m_lisTaskItem[i].m_bReceive).onClick += (go) => { ResponseReceive(go, id); };
        }
    }

    public void RefreshUI(tf.CSGetActiveInfoRes activeData) {
        RefreshIntegral();
        RefreshTask();
    }

    /// <summary>
    /// The state is recomputed on click, so an entry is claimed only if its cost can be paid now.
    /// RefreshIntegral is passed as the callback because a physical prize completes only when the
    /// server answers.
    /// </summary>
    private void ResponseIntegral(GameObject go, int id) {
        if (m_mgr.IsIntegral(id) == SorceExchangeMag.ItemBtnType.HasBeenCompleted1) {
            m_mgr.GetIntegralReward(id, RefreshIntegral);
        }
    }

    /// <summary>
    /// Task rewards are granted locally and synchronously, so the list is refreshed straight away.
    /// </summary>
    private void ResponseReceive(GameObject go, int id) {
        if (m_mgr.IsTask(id) == SorceExchangeMag.ItemBtnType.HasBeenCompleted1) {
            m_mgr.GetTaskReward(id);
            RefreshTask();
        }
    }

    /// <summary>
    /// The two tab handlers toggle the same five objects in opposite ways, and the icon background
    /// is shown only on the exchange tab.
    /// </summary>
    private void ResponseBTask(GameObject go) {
        m_window.m_taskInfo.SetActive(true);
        m_window.m_integralInfo.SetActive(false);
        m_window.m_taskbg.gameObject.SetActive(true);
        m_window.m_integralbg.gameObject.SetActive(false);
        m_window.m_IntegralicoBg.SetActive(false);
    }

    private void ResponseBIntegral(GameObject go) {
        m_window.m_IntegralicoBg.SetActive(true);
        m_window.m_taskInfo.SetActive(false);
        m_window.m_integralInfo.SetActive(true);
        m_window.m_taskbg.gameObject.SetActive(false);
        m_window.m_integralbg.gameObject.SetActive(true);
    }

    private void ResponseBRules(GameObject go) {
        UIRuleMgr.Instance.LoadUI("活动规则", OperateCenter.Instance.GetDuringActive(tf.EnmActiveType.EnmActiveTypeChristmas).rule);
    }

    private void ResponseBClose(GameObject go) {
        Close();
    }

    public void RefreshIntegral() {
        m_mgr.UpIntegralData();
        // A physical prize's reply may come after the window was closed.
        if (m_window == null) {
            return;
        }
        m_window.upIntegral(m_mgr.m_listIntegralInfoData);
        Refresh();
    }

    public void RefreshTask() {
        m_mgr.UpTaskData();
        m_window.upTask(m_mgr.m_listTaskInfoData);
        Refresh();
    }

    /// <summary>
    /// Shows the owned count of the score item; 12 owned gives x12.
    /// </summary>
    public void Refresh() {
        m_window.m_tActiveIntegral.text = string.Format("x{0}", ItemMgr.Instance.GetItemNum(m_mgr.m_scorecard.GoodsID));
    }
}
