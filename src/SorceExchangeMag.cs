/*
 * Holds the state of a score-exchange activity as a lazily created singleton. IsOpen caches the
 * running activity, and OnNetInfo takes the server reply, which InitData turns into two lists:
 * tasks, whose progress comes from local counters or unlocked levels, and exchanges, which trade a
 * cost item for goods. IsTask and IsIntegral recompute each entry's state (unfinished, claimable,
 * received), and the storage model persists that state per activity id. Task rewards and ordinary
 * goods are granted locally. Physical items go to the server through Exchange and finish in
 * ExchangeAward, which then runs the caller's callback.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LuaInterface;
using Net;
using Net.HttpHelper;

public class SorceExchangeMag {
    /// <summary>
    /// These are the three key groups under which progress counters and entry states are stored.
    /// </summary>
    public enum dataTypek {
        TaskIntegral,
        TaskState,
        IntegralState
    }

    public enum TaskType {
        Player,
        Kill,
        Rifleman,
        Treasure,
        Challenges,
    }

    /// <summary>
    /// Their int values 0, 1 and 2 are what the storage model saves and loads for each entry.
    /// </summary>
    public enum ItemBtnType {
        Unfinished0,
        HasBeenCompleted1,
        HaveReceive2
    }

    private static SorceExchangeMag ins;
    /// <summary>
    /// The score item, copied from the first cost element of the first exchange entry.
    /// </summary>
    public GoodsFactory.GoodsStandard m_scorecard;
    private StorageSorceExchangeRecordModel m_storageModel;
    public tf.CSGetActiveCenterRes.ActiveInfo m_ActiveInfo;
    public tf.CollectActiveInfo m_IntegraActiveInfo;
    public tf.TimedChallengeActiveInfo m_TaskActiveInfo;

    public List<TaskInfoData> m_listTaskInfoData = new List<TaskInfoData>();
    public List<IntegraInfoData> m_listIntegralInfoData = new List<IntegraInfoData>();

    public tf.EnmActiveType CurActiveType = tf.EnmActiveType.EnmActiveTypeChristmas;

    public class TaskInfoData {
        public int m_id = -1;
        public string m_name;
        public GoodsFactory.GoodsStandard m_item;
        public int m_Type;
        public ObscuredFloat m_CompleteConditions;
        private ObscuredFloat schedule;

        /// <summary>
        /// Each read reloads progress from GetTaskIntegral for this entry's type. The value is
        /// always current, and anything assigned through the setter is replaced on the next read.
        /// </summary>
        public ObscuredFloat Schedule {
            get {
                schedule = SorceExchangeMag.Ins.GetTaskIntegral((TaskType) m_Type);
                return schedule;
            }
            set { schedule = value; }
        }

        public ItemBtnType m_ScheduleType;
        public UISorceExchangeInfo.UITaskItem.Data m_uiItemdata;
    }

    public class IntegraInfoData {
        public int m_id = -1;
        public ItemBtnType m_ScheduleType;
        public GoodsFactory.GoodsStandard m_GetItem;
        public GoodsFactory.GoodsStandard m_LoseItem;
        public ObscuredInt m_RestExchangeNum;
        public UISorceExchangeInfo.UIIntegralItem.Data m_uiItemdata;
    }

    private SorceExchangeMag() {
        init();
    }

    public static SorceExchangeMag Ins {
        get {
            if (ins == null) {
                ins = new SorceExchangeMag();
            }
            return ins;
        }
    }

    /// <summary>
    /// Runs once, from the private constructor, so the storage model is fetched only when Ins is
    /// first used.
    /// </summary>
    public void init() {
        m_scorecard = new GoodsFactory.GoodsStandard();
        m_storageModel = LocalStorageMgr.Instance.GetLocalData<StorageSorceExchangeRecordModel>(GoodsFactory.Types.TFire_ActiveSorceExchange);
    }

    /// <summary>
    /// Needs m_ActiveInfo, which IsOpen sets. actId is assigned first because every LoadInfo key in
    /// the two builders includes it. SaveValue holds the last activity id seen. When a different id
    /// appears, that id is saved and the locally held count of the score item is cleared.
    /// </summary>
    public void InitData() {
        m_storageModel.actId = m_ActiveInfo.id.ToString();
        InitIntegraData();
        InitTaskData();
        if (!string.Equals(m_storageModel.SaveValue, m_storageModel.actId)) {
            m_storageModel.SaveValue = m_storageModel.actId;
            m_storageModel.Save();
            ItemMgr.Instance.ClearLocalData(m_scorecard.GoodsID);
        }
    }

    private void InitTaskData() {
        if (m_TaskActiveInfo.timed_challenge_reward_list == null) {
            Debugger.LogError("m_TaskActiveInfo.timed_challenge_reward_list Null!");
            return;
        }
        m_listTaskInfoData = new List<TaskInfoData>();
        for (int i = 0; i < m_TaskActiveInfo.timed_challenge_reward_list.Count; i++) {
            tf.TimedChallengeRewardInfo info = m_TaskActiveInfo.timed_challenge_reward_list[i];
            TaskInfoData Data = new TaskInfoData();
            Data.m_id = info.challenge_id;
            Data.m_Type = info.challenge_type;
            Data.m_CompleteConditions = info.number;
            // A state that was never saved loads as 0, which is Unfinished0.
            Data.m_ScheduleType = (ItemBtnType) m_storageModel.LoadInfo(dataTypek.TaskState.ToString(), UIHelper.Num(Data.m_id));
            Data.m_name = info.challenge_desc;
            Data.m_item.GoodsID = info.goods_id;
            Data.m_item.GoodsType = (GoodsFactory.Types) info.goods_type;
            Data.m_item.Number = info.goods_num;

            UISorceExchangeInfo.UITaskItem.Data DataItem = new UISorceExchangeInfo.UITaskItem.Data();
            // The reward's goods id must exist in ItemsDB. Its icon and name fill the row, so name
            // N with number 3 gives Nx3.
            Items _item = DataCenter.Instance.ItemsDB[Data.m_item.GoodsID];
            DataItem.m_tConNameV = Data.m_name;
            DataItem.m_sIcoV = _item.pic;
            DataItem.m_tTaskConV = _item.name + "x" + Data.m_item.Number;
            // Progress and goal are truncated to int, so 4.0 against 10 shows 4/10.
            DataItem.m_tCurProgressV = string.Format("{0}/{1}", UIHelper.Num((int)Data.Schedule), UIHelper.Num((int)Data.m_CompleteConditions));
            Data.m_uiItemdata = DataItem;
            m_listTaskInfoData.Add(Data);
        }
    }

    private void InitIntegraData() {
        if (m_IntegraActiveInfo.exchange_info == null || m_IntegraActiveInfo.exchange_info.Count == 0 || m_IntegraActiveInfo.exchange_info[0].cost_element_list == null || m_IntegraActiveInfo.exchange_info[0].goods_list == null) {
            Debugger.LogError("m_IntegraActiveInfo  NULL! ");
            return;
        }
        // Only entry 0 supplies the score item, and the window's count label shows how many of it
        // are owned.
        m_scorecard.GoodsID = m_IntegraActiveInfo.exchange_info[0].cost_element_list[0].goods_id;
        m_scorecard.GoodsType = (GoodsFactory.Types) m_IntegraActiveInfo.exchange_info[0].cost_element_list[0].goods_type;

        m_listIntegralInfoData = new List<IntegraInfoData>();
        for (int i = 0; i < m_IntegraActiveInfo.exchange_info.Count; i++) {
            tf.CollectActiveInfo.ExchangeInfo info = m_IntegraActiveInfo.exchange_info[i];
            IntegraInfoData Data = new IntegraInfoData();
            Data.m_id = info.id;
            Data.m_ScheduleType = (ItemBtnType) m_storageModel.LoadInfo(dataTypek.IntegralState.ToString(), UIHelper.Num(Data.m_id));
            Data.m_LoseItem.GoodsID = info.cost_element_list[0].goods_id;
            Data.m_LoseItem.GoodsType = (GoodsFactory.Types) info.cost_element_list[0].goods_type;
            Data.m_LoseItem.Number = info.cost_element_list[0].goods_num;
            Data.m_GetItem.GoodsID = info.goods_list[0].goods_id;
            Data.m_GetItem.GoodsType = (GoodsFactory.Types) info.goods_list[0].goods_type;
            Data.m_GetItem.Number = info.goods_list[0].goods_num;

            UISorceExchangeInfo.UIIntegralItem.Data DataItem = new UISorceExchangeInfo.UIIntegralItem.Data();
            DataItem.m_sIcoV = GoodsFactory.GetIconName(Data.m_GetItem);
            DataItem.m_tConV = "x" + Data.m_LoseItem.Number;
            DataItem.m_tNameV = GoodsFactory.GetGoodsName(Data.m_GetItem) + (Data.m_GetItem.Number > 1 ? "x" + Data.m_GetItem.Number : string.Empty);
            string value = string.Empty;
            // Physical items keep the server's remaining count as it is. For other goods a
            // remaining count of 0 means unlimited: m_RestExchangeNum becomes int.MaxValue, and
            // the label shows a fixed word in place of 0.
            if (Data.m_GetItem.GoodsType == GoodsFactory.Types.TFire_TrueItem) {
                Data.m_RestExchangeNum = info.rest_exchange_num;
                value = string.Format("剩余{0}/{1}", info.rest_exchange_num, info.total_exchange_num);
            } else {
                Data.m_RestExchangeNum = info.rest_exchange_num == 0 ? int.MaxValue : info.rest_exchange_num;
                value = string.Format("剩余{0}/{1}", info.rest_exchange_num != 0 ? UIHelper.Num(info.rest_exchange_num) : "无限", info.total_exchange_num);
            }
            DataItem.m_tResidueV = value;
            Data.m_uiItemdata = DataItem;
            m_listIntegralInfoData.Add(Data);
        }
    }

    public void ShowUi() {
        if (IsOpen()) {
            GetNetInfo();
        }
    }

    /// <summary>
    /// Reads stored states only, so it reports claimable entries as of the last UpTaskData,
    /// UpIntegralData or claim.
    /// </summary>
    public bool IsDot() {
        if (isTaskOk() || isIntegralok()) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Player progress is derived from unlocked levels and is never stored. Other types add one to
    /// the stored counter, so 3 becomes 4. Nothing is stored while the activity is not open.
    /// </summary>
    public void AddTaskIntegral(TaskType taskType) {
        if (IsOpen() && taskType != TaskType.Player) {
            ObscuredFloat progress = GetTaskIntegral(taskType);
            progress += 1;
            m_storageModel.SaveInfo(dataTypek.TaskIntegral.ToString(), taskType.ToString(), UIHelper.Num((int)progress));
        }
    }

    public ObscuredFloat GetTaskIntegral(TaskType taskType) {
        ObscuredFloat progress = 0;
        if (taskType == TaskType.Player) {
            progress = LevelPatternMgr.Instance.GetCurUnlockNum();
        } else {
            progress = m_storageModel.LoadInfo(dataTypek.TaskIntegral.ToString(), taskType.ToString());
        }
        return progress;
    }

    #region 任务相关

    public bool isTaskOk() {
        if (m_listTaskInfoData == null || m_listTaskInfoData.Count == 0) {
            return false;
        }

        for (int i = 0; i < m_listTaskInfoData.Count; i++) {
            if (m_listTaskInfoData[i].m_ScheduleType == ItemBtnType.HasBeenCompleted1) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A missing id returns a fresh entry with m_id -1, and callers check for that value instead of
    /// null.
    /// </summary>
    public TaskInfoData GetTaskInfodata(int Taskid) {
        for (int i = 0; i < m_listTaskInfoData.Count; i++) {
            if (m_listTaskInfoData[i].m_id == Taskid) {
                return m_listTaskInfoData[i];
            }
        }
        return new TaskInfoData();
    }

    public ItemBtnType IsTask(int Taskid) {
        TaskInfoData infodata = GetTaskInfodata(Taskid);
        infodata.m_ScheduleType = IsTask(infodata);
        return infodata.m_ScheduleType;
    }

    /// <summary>
    /// Received is final: an entry in HaveReceive2, or one with id -1, keeps its state. Otherwise
    /// progress 5 against a goal of 5 makes the entry claimable, and 4 leaves it unfinished.
    /// </summary>
    public ItemBtnType IsTask(TaskInfoData infodata) {
        if (infodata.m_id != -1 && infodata.m_ScheduleType != ItemBtnType.HaveReceive2) {
            if (infodata.Schedule >= infodata.m_CompleteConditions) {
                infodata.m_ScheduleType = ItemBtnType.HasBeenCompleted1;
            } else {
                infodata.m_ScheduleType = ItemBtnType.Unfinished0;
            }
        }
        return infodata.m_ScheduleType;
    }

    public void UpTaskData() {
        for (int i = 0; i < m_listTaskInfoData.Count; i++) {
            m_listTaskInfoData[i].m_ScheduleType = IsTask(m_listTaskInfoData[i]);
        }
    }

    /// <summary>
    /// This method does not recheck the state; the window calls IsTask first. The received state is
    /// persisted as 2 under the task id.
    /// </summary>
    public void GetTaskReward(int Taskid) {
        TaskInfoData infodata = GetTaskInfodata(Taskid);
        if (infodata.m_id != -1) {
            GoodsFactory.AddGoods(infodata.m_item);
            infodata.m_ScheduleType = ItemBtnType.HaveReceive2;
            m_storageModel.SaveInfo(dataTypek.TaskState.ToString(), UIHelper.Num(Taskid), UIHelper.Num((int) infodata.m_ScheduleType));
        }
    }

    #endregion

    #region  兑换相关

    public bool isIntegralok() {
        if (m_listIntegralInfoData == null || m_listIntegralInfoData.Count == 0) {
            return false;
        }

        for (int i = 0; i < m_listIntegralInfoData.Count; i++) {
            if (m_listIntegralInfoData[i].m_ScheduleType == ItemBtnType.HasBeenCompleted1) {
                return true;
            }
        }
        return false;
    }

    public IntegraInfoData GetIntegralInfodata(int Taskid) {
        for (int i = 0; i < m_listIntegralInfoData.Count; i++) {
            if (m_listIntegralInfoData[i].m_id == Taskid) {
                return m_listIntegralInfoData[i];
            }
        }
        return new IntegraInfoData();
    }

    public ItemBtnType IsIntegral(int Integralid) {
        IntegraInfoData infodata = GetIntegralInfodata(Integralid);
        infodata.m_ScheduleType = IsIntegral(infodata);
        return infodata.m_ScheduleType;
    }

    /// <summary>
    /// Follows the same rule as tasks, except that claimable means GoodsFactory.CanCostGoods
    /// reports the cost item can be paid now.
    /// </summary>
    public ItemBtnType IsIntegral(IntegraInfoData infodata) {
        if (infodata.m_id != -1 && infodata.m_ScheduleType != ItemBtnType.HaveReceive2) {
            if (GoodsFactory.CanCostGoods(infodata.m_LoseItem)) {
                infodata.m_ScheduleType = ItemBtnType.HasBeenCompleted1;
            } else {
                infodata.m_ScheduleType = ItemBtnType.Unfinished0;
            }
        }
        return infodata.m_ScheduleType;
    }

    public void UpIntegralData() {
        for (int i = 0; i < m_listIntegralInfoData.Count; i++) {
            m_listIntegralInfoData[i].m_ScheduleType = IsIntegral(m_listIntegralInfoData[i]);
        }
    }

    /// <summary>
    /// Both are fields because the physical-item path completes later in ExchangeAward, which needs
    /// the callback and the entry.
    /// </summary>
    private System.Action m_blackCall;
    private IntegraInfoData infodata;

    /// <summary>
    /// For ordinary goods the reward is added, the cost removed, the state saved and the callback
    /// run at once. For physical items this method only sends a request.
    /// </summary>
    public void GetIntegralReward(int Integralid, System.Action blackCall) {
        m_blackCall = blackCall;
        infodata = GetIntegralInfodata(Integralid);
        if (infodata.m_id != -1) {
            if (infodata.m_GetItem.GoodsType == GoodsFactory.Types.TFire_TrueItem) {
                Exchange(infodata);
            } else {
                GoodsFactory.AddGoods(infodata.m_GetItem);
                GoodsFactory.CostGoods(infodata.m_LoseItem);
                infodata.m_ScheduleType = ItemBtnType.HaveReceive2;
                m_storageModel.SaveInfo(dataTypek.IntegralState.ToString(), UIHelper.Num(Integralid), UIHelper.Num((int) infodata.m_ScheduleType));
                if (m_blackCall != null) {
                    m_blackCall();
                }
            }
        }
    }

    /// <summary>
    /// For each cost element, the request lists how many of that goods the player owns right now.
    /// </summary>
    public void Exchange(IntegraInfoData infodata) {
        tf.CSExchangeAwardReq msg = new tf.CSExchangeAwardReq();
        msg.active_type = (int) CurActiveType;
        msg.active_id = m_ActiveInfo.id;
        msg.reward_id = infodata.m_id;
        // The exchange entry is found by its reward id.
        tf.CollectActiveInfo.ExchangeInfo exchange = m_IntegraActiveInfo.exchange_info.Find(e => e.id == infodata.m_id);
        for (int j = 0; j < exchange.cost_element_list.Count; j++) {
            tf.GoodsInfo goodsInfo = new tf.GoodsInfo();
            goodsInfo.goods_id = exchange.cost_element_list[j].goods_id;
            goodsInfo.goods_type = exchange.cost_element_list[j].goods_type;
            goodsInfo.goods_num = ItemMgr.Instance.GetItemNum(exchange.cost_element_list[j].goods_id);
            msg.owned_goods_list.Add(goodsInfo);
        }
        // Each reply is handled for the item that it answers.
        HH.SendMsg(tf.CSCmdType.CS_EXCHANGE_AWARD_REQ, msg, reply => { this.infodata = infodata; ExchangeAward(reply); });
    }

    /// <summary>
    /// Costs are removed only after a RetCode of 0. The entry is looked up again by id, so the
    /// list's own entry receives the server's remaining count, state and label. On failure the
    /// server code, or -1 when the body is missing, goes to the tip and the callback is not run. A
    /// null message does nothing.
    /// </summary>
    void ExchangeAward(Net.Message msg) {
        if (msg != null) {
            var resp = msg.Body<tf.CSExchangeAwardRes>();
            if (resp != null && resp.RetCode == 0) {
                GoodsFactory.CostGoods(infodata.m_LoseItem);
                UIActiveMgr.Instance.UploadPhone(CurActiveType, string.Format("{0}:{1}", m_ActiveInfo.name, GoodsFactory.GetGoodsName(infodata.m_GetItem)));
                infodata = GetIntegralInfodata(infodata.m_id);
                infodata.m_RestExchangeNum = resp.rest_exchange_num;
                infodata.m_ScheduleType = ItemBtnType.HaveReceive2;
                m_storageModel.SaveInfo(dataTypek.IntegralState.ToString(), UIHelper.Num(infodata.m_id), UIHelper.Num((int) infodata.m_ScheduleType));
                infodata.m_uiItemdata.m_tResidueV = string.Format("剩余{0}/{1}", resp.rest_exchange_num, resp.total_exchange_num);
                if (m_blackCall != null) {
                    m_blackCall();
                }
            } else {
                TipMgr.Instance.SetNetTipInfo(resp != null ? resp.RetCode : -1);
            }
        }
    }

    #endregion

    /// <summary>
    /// As a side effect, caches the running activity in m_ActiveInfo, which InitData and Exchange
    /// read.
    /// </summary>
    public bool IsOpen() {
        m_ActiveInfo = OperateCenter.Instance.GetDuringActive(CurActiveType);
        if (m_ActiveInfo != null) {
            return true;
        }
        return false;
    }

    #region 通讯相关

    public void GetNetInfo() {
        UIActiveMgr.Instance.GetActiveDetail(CurActiveType);
    }

    /// <summary>
    /// The lists are rebuilt only when both parts of the reply are present; otherwise the previous
    /// lists stay.
    /// </summary>
    public void OnNetInfo(tf.CSGetActiveInfoRes curActiveInfo) {
        m_IntegraActiveInfo = curActiveInfo.colle_active_info;
        m_TaskActiveInfo = curActiveInfo.timed_challenge_info;
        if (m_IntegraActiveInfo != null && m_TaskActiveInfo != null) {
            InitData();
        }
    }

    #endregion
}
