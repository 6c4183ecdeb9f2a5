/*
 * Keeps the client's view of which operational activities are open and the locally stored progress
 * tied to them. SetActiveCenter takes the server's activity list and timestamp, keeps the
 * activities open at that moment, records each open activity's collect elements by type, and
 * resets cached item data when an activity ID changes. SetActiveInfo then builds or refreshes
 * stored mission records for check-in, challenge and collect activities. The constructor loads the
 * storage models once, publishes the object through the static Instance and subscribes MoneyFly to
 * purchase callbacks; Dispose removes that subscription and drops the references.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using tf;

public class OperateCenter
{
    /// <summary>
    /// Rebuilt on every SetActiveCenter call, in server order. It holds only activities whose time
    /// window strictly contains curTimeStamp, and lookups by type return the first match.
    /// </summary>
    private List<CSGetActiveCenterRes.ActiveInfo> DuringActiveList = new List<CSGetActiveCenterRes.ActiveInfo>();
    private List<ActiveCollectInfo> collectInfoList = new List<ActiveCollectInfo>();
    /// <summary>
    /// Empty list that GetCollectNetItem returns when no type matches, so callers get an empty list
    /// instead of null; the same instance is returned on every miss.
    /// </summary>
    private List<CSGetActiveCenterRes.CollectElementInfo> collectNull = new List<CSGetActiveCenterRes.CollectElementInfo>(0);
    private StorageModel CheckinGetCounts;
    private StorageModel CheckinGetTimes;
    private StorageModel TreasureActID;
    /// <summary>
    /// ID of the last treasure activity seen, mirrored in TreasureActID storage so it survives
    /// restarts; 0 when nothing is stored.
    /// </summary>
    private int lastID;
    /// <summary>
    /// Read by GetChargingPointSwitch, where an entry with state 1 counts as switched on.
    /// </summary>
    public List<ChargingPointInfo> ChargingPointInfoList = new List<ChargingPointInfo>();
    private StorageLevelRewardActionModel activeModel;
    /// <summary>
    /// Working reference to the stored record of the activity handled last. SetSaveDataByActiveInfo
    /// resets it to null, and the Init methods and AddChallengeSaveMissionComplate overwrite it.
    /// </summary>
    private StorageLevelRewardActionData activeData;
    private StorageActiveMoneyModel moneyModel;
    /// <summary>
    /// Last ranking or combat info response. AddChallengeSaveMissionComplate needs it to map a
    /// challenge type to its mission IDs and does nothing while it is null.
    /// </summary>
    public tf.CSGetActiveInfoRes ChallengeInfo;
    private int timedChallengeActiveId;
    /// <summary>
    /// Server time passed in by both SetActiveCenter and SetActiveInfo; GetTimes converts it to a
    /// DateTime.
    /// </summary>
    public uint curTimeStamp { get; private set; }
    public CSGetActiveCenterRes activeCenterData { get; private set; }
    public int TimedChallengeActiveId
    {
        get
        {
            return timedChallengeActiveId;
        }
    }
    public static OperateCenter Instance
    {
        get;
        private set;
    }
    /// <summary>
    /// One storage model reused for every activity type. SetSpecialByActiveType reloads it with a
    /// per-type key before reading, so its SaveValue belongs to whichever type was loaded last.
    /// </summary>
    private StorageModel m_ActiveIDModel;

    #region 操作
    public OperateCenter()
    {
        Instance = this;
        activeModel = LocalStorageMgr.Instance.GetLocalData<StorageLevelRewardActionModel>(GoodsFactory.Types.TFire_LevelRewardAction);
        TreasureActID = LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_TreasureActID);
        // A missing or empty stored value gives 0, so the first treasure activity with a nonzero
        // ID counts as new; Int32.Parse throws if the stored text is not a number.
        lastID = !string.IsNullOrEmpty(TreasureActID.SaveValue) ? Int32.Parse(TreasureActID.SaveValue) : 0;
        CheckinGetCounts = LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_CheckinGetCounts);
        CheckinGetTimes = LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_ActiveGetTimes);
        moneyModel = LocalStorageMgr.Instance.GetLocalData<StorageActiveMoneyModel>(GoodsFactory.Types.TFire_ActiveCostMoney);
        m_ActiveIDModel = LocalStorageMgr.Instance.GetLocalData<StorageModel>(GoodsFactory.Types.TFire_ActiveID);
        Messenger.AddListener<int, bool>("MSG_BUY_CALLBACK", MoneyFly);
    }

    /// <summary>
    /// After this runs, methods that read the nulled models throw NullReferenceException, and
    /// Instance is null until a new OperateCenter is built.
    /// </summary>
    public void Dispose()
    {
        Messenger.RemoveListener<int, bool>("MSG_BUY_CALLBACK", MoneyFly);
        moneyModel = null;
        CheckinGetCounts = null;
        CheckinGetTimes = null;
        activeData = null;
        activeModel = null;
        TreasureActID = null;
        lastID = 0;
        Instance = null;
    }

    public DateTime GetTimes()
    {
        return UnGfx.ConvertIntDateTime(curTimeStamp);
    }

    public ObscuredInt GetActiveInfoSaveMissionState(int activeID, int missionID)
    {
        return activeModel.GetLocalDataMissionState(activeID, missionID);
    }

    public void SetActiveInfoSaveMissionState(int activeID, int activeState, int missionID, StorageLevelRewardActionModel.MissionState missionState)
    {
        activeModel.SetLocalData(activeID, activeState, missionID, (int)missionState);
    }

    public ObscuredInt GetActionInfoSaveMissionComplate(int activeID, int missionID)
    {
        return activeModel.GetLocalDataMissionComplate(activeID, missionID);
    }

    public void AddActiveInfoSaveMissionComplate(int active, int missionID, int complate)
    {
        // Completion is added only when the stored activity's state is Permanent; in any other
        // state the call is silently ignored.
        if (activeModel.GetLocalData(active).State == (int)StorageLevelRewardActionModel.ActiveState.Permanent)
        {
            activeModel.AddLocalComplateData(active, missionID, complate);
        }
    }

    /// <summary>
    /// 活动是否开启运钞机
    /// </summary>
    /// <param name="Goodid"></param>
    /// <returns></returns>
    public bool GetChargingPointSwitch(int Goodid)
    {
        if (ChargingPointInfoList == null)
        {
            return false;
        }
        // The first entry with a matching id decides the result; a null list or no matching entry
        // gives false.
        for (int i = 0; i < ChargingPointInfoList.Count; i++)
        {
            if (ChargingPointInfoList[i].id == Goodid)
            {
                return ChargingPointInfoList[i].state == 1 ? true : false;
            }
        }
        return false;
    }
    /// <summary>
    /// Replaces the stored response and time, clears both lists, then refills them. The window is
    /// exclusive: with start 100 and end 200, timestamps 100 and 200 leave the activity out and 150
    /// keeps it. Share activities are hidden from new users. Each kept activity also goes through
    /// SetSpecialByActiveType, which may clear stored item data.
    /// </summary>
    public void SetActiveCenter(CSGetActiveCenterRes data, uint netTimestamp)
    {
        activeCenterData = data;
        curTimeStamp = netTimestamp;
        DuringActiveList.Clear();
        collectInfoList.Clear();
        for (int i = 0; i < activeCenterData.active_info_list.Count; i++)
        {
            if (activeCenterData.active_info_list[i].start_timestamp < curTimeStamp && activeCenterData.active_info_list[i].end_timestamp > curTimeStamp)
            {
                if (activeCenterData.active_info_list[i].type == (int)EnmActiveType.SHARE && UserMgr.Instance.IsNewUser())
                {
                    continue;
                }
                DuringActiveList.Add(activeCenterData.active_info_list[i]);
                SetSpecialByActiveType(activeCenterData.active_info_list[i]);
            }
        }
    }

    public List<CSGetActiveCenterRes.ActiveInfo> GetDuringActives()
    {
        return DuringActiveList;
    }

    /// <summary>
    /// Returns the first open activity of the type, or null. MoneyActiveModel reads .id from this
    /// result directly, so it expects that type to be open.
    /// </summary>
    public CSGetActiveCenterRes.ActiveInfo GetDuringActive(EnmActiveType activeType)
    {
        for (int i = 0; i < DuringActiveList.Count; i++)
        {
            if (DuringActiveList[i].type == (int)activeType)
            {
                return DuringActiveList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan as GetDuringActive, but it also returns false before SetActiveCenter has ever run.
    /// </summary>
    public bool ActiveIsDuring(EnmActiveType activeType)
    {
        if (activeCenterData != null)
        {
            for (int i = 0, len = DuringActiveList.Count; i < len; i++)
            {
                if (DuringActiveList[i].type == (int)activeType)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool HaveDuringActive()
    {
        return DuringActiveList.Count > 0;
    }

    private void SetSpecialByActiveType(CSGetActiveCenterRes.ActiveInfo activeInfo)
    {
        // The key joins the enum member's name with the numeric type, so type 7 loads
        // "TFire_ActiveID7" and each type keeps its own cached ID.
        m_ActiveIDModel.Load(string.Format("{0}{1}", GoodsFactory.Types.TFire_ActiveID, activeInfo.type));
        int cacheActiveId = !string.IsNullOrEmpty(m_ActiveIDModel.SaveValue) ? Int32.Parse(m_ActiveIDModel.SaveValue) : 0;

        if (activeInfo.element_info != null && activeInfo.element_info.Count > 0)
        {
            ActiveCollectInfo collectInfo = new ActiveCollectInfo();
            collectInfo.activeType = (EnmActiveType)activeInfo.type;
            collectInfo.collectItem = activeInfo.element_info;
            // The match is by reference against a freshly built object.
            if (!collectInfoList.Contains(collectInfo))
            {
                collectInfoList.Add(collectInfo);
            }

            // When the server ID differs from the cached one, the new ID is saved and every
            // element item's local data is cleared, so counts from an earlier run of the same type
            // do not carry over. This happens only for activities that have elements.
            if (activeInfo.id != cacheActiveId)
            {
                //不同就跟新與記錄新的活動ID
                cacheActiveId = activeInfo.id;
                m_ActiveIDModel.SaveValue = cacheActiveId.ToString();
                m_ActiveIDModel.Save();
                for (int j = 0; j < activeInfo.element_info.Count; j++)
                {
                    ItemMgr.Instance.ClearLocalData(activeInfo.element_info[j].id);
                }
            }
        }
        // Of the listed types, only treasure does extra work here; the others just break.
        switch (activeInfo.type)
        {
            case (int)EnmActiveType.ACTIVE_TYPE_CASH_BACK:
            case (int)EnmActiveType.ACTIVE_TYPE_SEND_GIFT:

            case (int)EnmActiveType.ACTIVE_TYPE_RECYCLE_COLLECT:
                break;
            case (int)EnmActiveType.ACTIVE_TYPE_TREASURE:
                // lastID persists through TreasureActID, so this reset runs once per new treasure
                // activity ID, not on every refresh.
                if (activeInfo.id != lastID)
                {
                    // clear chest item record
                    ItemMgr.Instance.ClearLocalData(2005);
                    // save last can clear record
                    lastID = activeInfo.id;
                    TreasureActID.SaveValue = activeInfo.id.ToString();
                    TreasureActID.Save();
                }
                break;
        }
    }

    public void SetActiveInfo(CSGetActiveInfoRes infoData, uint netTimeStamp)
    {
        curTimeStamp = netTimeStamp;
        SetSaveDataByActiveInfo(infoData);
    }

    /// <summary>
    /// Dispatches on active_type. Types that are not listed, or listed with only a break, leave
    /// activeData null.
    /// </summary>
    public void SetSaveDataByActiveInfo(CSGetActiveInfoRes infoData)
    {
        activeData = null;
        switch (infoData.active_type)
        {
            case (int)EnmActiveType.ACTIVE_TYPE_SEND_GIFT://投资参与次数
            case (int)EnmActiveType.EnmActiveTypeRecharge://充值参与次数
                // Works on the open activity of the same type, so SetActiveCenter must already
                // have listed it.
                MoneyActiveModel((EnmActiveType)infoData.active_type);
                break;
            case (int)EnmActiveType.ACTIVE_TYPE_RECYCLE_COLLECT:
                break;

            case (int)EnmActiveType.ACTIVE_TYPE_DOUBLE:
            case (int)EnmActiveType.ACTIVE_TYPE_PERMENANT:
                break;
            case (int)EnmActiveType.EnmActiveCheckIn:
                InitCheckinActiveSaveData(infoData);
                break;
            case (int)EnmActiveType.EnmActiveRanking:
                InitChallengeActiveSaveData(infoData);
                break;
            case (int)EnmActiveType.EnmActiveCombat:
                InitChallengeActiveSaveData(infoData);
                break;
            case (int)EnmActiveType.EnmActiveCollect:
                InitCollectActiveSaveData(infoData);
                break;
        }
    }

    public List<tf.CSGetActiveCenterRes.CollectElementInfo> GetCollectNetItem(EnmActiveType activeType)
    {
        // Returns the element list of the first entry with a matching type; this is the server's
        // own list object, not a copy.
        if (collectInfoList != null && collectInfoList.Count > 0)
        {
            for (int count = collectInfoList.Count, j = 0; j < count; j++)
            {
                if (collectInfoList[j].activeType == activeType)
                {
                    return collectInfoList[j].collectItem;
                }
            }
        }
        return collectNull;
    }
    #endregion
    #region 保存 限时挑战
    #region 添加完成标记
    /// <summary>
    /// Adds complate to every reward entry whose challenge_type equals type. For example, two
    /// rewards of type 3 both gain progress. Nothing happens if no stored record exists or no
    /// challenge info has arrived.
    /// </summary>
    public void AddChallengeSaveMissionComplate(int active, int complate, EnmActiveType type)
    {
        activeData = activeModel.GetLocalData(active);
        if (activeData != null && ChallengeInfo != null)
        {
            for (int i = 0; i < ChallengeInfo.timed_challenge_info.timed_challenge_reward_list.Count; i++)
            {
                if (ChallengeInfo.timed_challenge_info.timed_challenge_reward_list[i].challenge_type == (int)type)
                {
                    activeModel.AddLocalComplateData(active, ChallengeInfo.timed_challenge_info.timed_challenge_reward_list[i].challenge_id, complate);
                }
            }

        }
    }
    #endregion
    #region 初始化 挑战(data, money, count)
    private void InitChallengeActiveSaveData(CSGetActiveInfoRes infoData)
    {
        // The active ID and response are stored before the record check, so later challenge calls
        // use this response even when a record already exists.
        activeData = activeModel.GetLocalData(infoData.timed_challenge_info.active_id);
        timedChallengeActiveId = infoData.timed_challenge_info.active_id;
        ChallengeInfo = infoData;
        // A new record gets one mission per reward, in list order. An existing record is kept
        // unchanged, even if the reward list now differs.
        if (activeData == null)
        {
            ObscuredInt[] missionIDs = new ObscuredInt[infoData.timed_challenge_info.timed_challenge_reward_list.Count];
            for (int i = 0; i < infoData.timed_challenge_info.timed_challenge_reward_list.Count; i++)
            {
                missionIDs[i] = infoData.timed_challenge_info.timed_challenge_reward_list[i].challenge_id;
            }

            activeData = activeModel.AddLocalData(infoData.timed_challenge_info.active_id, infoData.state, missionIDs);
        }
    }

    /// <summary>
    /// Creates the record on first sight. It then recomputes every exchange's state from current
    /// holdings, except missions already in GetData, which keep their state.
    /// </summary>
    private void InitCollectActiveSaveData(CSGetActiveInfoRes infoData)
    {
        activeData = activeModel.GetLocalData(infoData.colle_active_info.active_id);
        if (activeData == null)
        {
            ObscuredInt[] missionIDs = new ObscuredInt[infoData.colle_active_info.exchange_info.Count];
            for (int i = 0; i < infoData.colle_active_info.exchange_info.Count; i++)
            {
                missionIDs[i] = infoData.colle_active_info.exchange_info[i].id;
            }

            activeData = activeModel.AddLocalData(infoData.colle_active_info.active_id, infoData.state, missionIDs);
        }

        for (int i = 0; i < infoData.colle_active_info.exchange_info.Count; i++)
        {
            int active = infoData.colle_active_info.active_id;
            int missionID = infoData.colle_active_info.exchange_info[i].id;
            int activeState = infoData.state;
            int state = GetActiveInfoSaveMissionState(active, missionID);
            if (state != (int)StorageLevelRewardActionModel.MissionState.GetData)
            {
                if (CollectCanExchange(infoData.colle_active_info.exchange_info[i].cost_element_list))
                {
                    SetActiveInfoSaveMissionState(active, activeState, missionID, StorageLevelRewardActionModel.MissionState.CanGet);
                }
                else
                {
                    SetActiveInfoSaveMissionState(active, activeState, missionID, StorageLevelRewardActionModel.MissionState.NoGet);
                }
            }
        }
    }

    /// <summary>
    /// Every cost entry is checked on its own, so two entries for the same goods are not summed.
    /// Any entry that cannot be paid makes the result false, and an empty list gives true.
    /// </summary>
    public bool CollectCanExchange(List<GoodsInfo> costElementList)
    {
        bool result = true;
        for (int i = 0; i < costElementList.Count; i++)
        {
            GoodsInfo cost = costElementList[i];
            if (!GoodsFactory.CanCostGoods((GoodsFactory.Types)cost.goods_type, cost.goods_id, cost.goods_num))
            {
                result = false;
            }
        }
        return result;
    }
    #endregion
    #endregion
    #region 保存 签到
    /// <summary>
    /// The first time a check-in activity ID is seen, its missions are keyed by day numbers and the
    /// stored count and time are emptied, so the new activity starts from zero.
    /// </summary>
    private void InitCheckinActiveSaveData(CSGetActiveInfoRes infoData)
    {
        activeData = activeModel.GetLocalData(infoData.checkin_info.active_id);
        if (activeData == null)
        {
            ObscuredInt[] missionIDs = new ObscuredInt[infoData.checkin_info.checkin_goods_info_list.Count];
            for (int i = 0; i < infoData.checkin_info.checkin_goods_info_list.Count; i++)
            {
                missionIDs[i] = infoData.checkin_info.checkin_goods_info_list[i].days;
            }
            activeData = activeModel.AddLocalData(infoData.checkin_info.active_id, infoData.state, missionIDs);
            CheckinGetCounts.SaveValue = string.Empty;
            CheckinGetCounts.Save();
            CheckinGetTimes.SaveValue = string.Empty;
            CheckinGetTimes.Save();
        }
    }

    public void SetCheckinActiveSaveTimes(uint timeStamp)
    {
        CheckinGetTimes.SaveValue = timeStamp.ToString();
        CheckinGetTimes.Save();
    }


    public void SetCheckinActiveSaveCounts(ObscuredInt day)
    {
        CheckinGetCounts.SaveValue = day.ToString();
        CheckinGetCounts.Save();
    }

    public ObscuredInt GetCheckinActiveSaveCounts()
    {
        int count = 0;
        // An empty or non-numeric stored value leaves count at 0.
        int.TryParse(CheckinGetCounts.SaveValue, out count);
        return count;
    }

    public string GetCheckinActiveSaveTimes()
    {
        // Raw stored text, which is empty right after a new check-in activity is set up.
        return CheckinGetTimes.SaveValue;
    }
    #endregion

    #region 金额奖励 可领取数值
    public void MoneyActiveModel(EnmActiveType infoType, float addCount = 0, int joinNum = 0)
    {
        // Records against the ID of the open activity of this type, so each run of the activity
        // keeps separate totals.
        moneyModel.AddLocalData(GetDuringActive(infoType).id, addCount, joinNum);
    }

    public float MoneyFlyCount(int activeID)
    {
        // A missing record gives 0 instead of throwing.
        if (moneyModel.GetLocalData(activeID) != null)
            return moneyModel.GetLocalData(activeID).MoneyFly;
        return 0;
    }

    public int JoinCount(int activeID)
    {
        if (moneyModel.GetLocalData(activeID) != null)
            return moneyModel.GetLocalData(activeID).JoinNum;
        return 0;
    }

    /// <summary>
    /// Handles purchase callbacks. On success, if the goods are priced in ETDollarPurchase units,
    /// the price is added to every open investment or recharge activity. For example, price 4.99
    /// with both open credits 4.99 to each. Failed purchases and other pay units are ignored.
    /// </summary>
    private void MoneyFly(int goodID, bool result)
    {
        if (result)
        {
            if (ActiveIsDuring(EnmActiveType.EnmActiveInvestment) || ActiveIsDuring(EnmActiveType.EnmActiveTypeRecharge))
            {
                if (DataCenter.Instance.GoodsDB[goodID].unit == (int)EnmPayType.ETDollarPurchase)
                {
                    if (ActiveIsDuring(EnmActiveType.EnmActiveInvestment))
                    {
                        MoneyActiveModel(EnmActiveType.EnmActiveInvestment, DataCenter.Instance.GoodsDB[goodID].price);
                    }
                    if (ActiveIsDuring(EnmActiveType.EnmActiveTypeRecharge))
                    {
                        MoneyActiveModel(EnmActiveType.EnmActiveTypeRecharge, DataCenter.Instance.GoodsDB[goodID].price);
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Pairs an activity type with its collect elements. Built in SetSpecialByActiveType and
    /// searched by GetCollectNetItem.
    /// </summary>
    private class ActiveCollectInfo
    {
        public EnmActiveType activeType;
        public List<CSGetActiveCenterRes.CollectElementInfo> collectItem;
    }
}
