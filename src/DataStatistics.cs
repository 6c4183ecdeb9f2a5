/*
 * Builds analytics events from game actions and sends each one through ZennebexDataAnalyse.custom
 * as an event id plus up to three string fields keyed data1, data2 and data3. Every non-empty
 * reporting method works on one shared static dictionary: it clears it, fills it, then reports it,
 * so two reports must not overlap. Callers set static fields such as moneyType, changeType,
 * obtainType, buyPointType, changeItemName and recordTime before a report, and the report reads
 * them when it is built. The constructor, reached through Instance, creates the dictionary and
 * subscribes to level batch messages, which become wave born and death events. Because the
 * dictionary is null until then, Instance must be read before any non-empty static report runs.
 */
using LevelStateMechine;
using LuaInterface;
using System.Collections.Generic;
using System.Text;

public class DataStatistics
{
	/// <summary>
	/// Shared payload for every report. Only the constructor assigns it, and each report clears and
	/// refills it before sending.
	/// </summary>
	private static Dictionary<string, string> tables;

	private static DataStatistics m_Instance;

	public static MoneyType moneyType;

	public static EnemyBatchState enemyBatchState;

	public static PvpState pvpState;

	public static ChapterState chapterState;

	public static ChangeType changeType;

	public static ObtainType obtainType;

	public static BuyPointType buyPointType = BuyPointType.Non;

	public static string changeItemName = string.Empty;

	/// <summary>
	/// Start mark in Unity seconds, set by callers. Elapsed fields are Time.time minus this value:
	/// a Time.time of 125.5 with a recordTime of 100 gives "25.5".
	/// </summary>
	public static float recordTime;

	/// <summary>
	/// Once this is true it stays true, and StatisticsSeekTreasure queries spending only while it
	/// is false.
	/// </summary>
	public static bool IsPay;

	/// <summary>
	/// Generic field keys shared by all events. What each field means depends on the event id it is
	/// sent under.
	/// </summary>
	private static string data1 = "data1";

	private static string data2 = "data2";

	private static string data3 = "data3";

	/// <summary>
	/// Allocates the shared dictionary and registers the three batch handlers. Dispose removes the
	/// same handlers and empties the dictionary.
	/// </summary>
	public DataStatistics()
	{
		tables = new Dictionary<string, string>();
		Messenger.AddListener<int, int>("MSG_LEVEL_BATCH_OVER", BacthOver);
		Messenger.AddListener<int, int, int>("MSG_LEVEL_TRIGGER_DONE", BatchStart);
		Messenger.AddListener<int, int, int>("MSG_LEVEL_TRIGGER_DONE_SCRIPT", BatchStart);
	}

	/// <summary>
	/// Lazily creates the single instance on first read.
	/// </summary>
	public static DataStatistics Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new DataStatistics();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Passes the shared dictionary itself, so its contents are only valid until the next report
	/// clears it.
	/// </summary>
	private static void Report(string eventID, Dictionary<string, string> datas)
	{
		ZennebexDataAnalyse.custom(eventID, datas);
	}

	/// <summary>
	/// m_Instance is not cleared here, so Instance keeps returning this object after disposal.
	/// </summary>
	public void Dispose()
	{
		tables.Clear();
		Messenger.RemoveListener<int, int>("MSG_LEVEL_BATCH_OVER", BacthOver);
		Messenger.RemoveListener<int, int, int>("MSG_LEVEL_TRIGGER_DONE", BatchStart);
		Messenger.RemoveListener<int, int, int>("MSG_LEVEL_TRIGGER_DONE_SCRIPT", BatchStart);
	}

	public void Init()
	{
	}

	public static void StatisticsClikButton(string buttonName)
	{
	}

	public static void StatisticsMainWindowEnter()
	{
		tables.Clear();
		tables.Add(data1, "mainUI");
		Report("Level_progress", tables);
	}

	/// <summary>
	/// data3 is "0" on Enter; for any other state it is the seconds elapsed since recordTime.
	/// </summary>
	public static void StatisticsChapterState(ChapterState state, int curLevleId)
	{
		tables.Clear();
		tables.Add(data1, state.ToString());
		tables.Add(data2, curLevleId.ToString());
		if (state == ChapterState.Enter)
		{
			tables.Add(data3, "0");
		}
		else
		{
			tables.Add(data3, (UnityEngine.Time.time - recordTime).ToString());
		}
		Report("Level_progress", tables);
	}

	public static void StatisticsEnemyBatchState(EnemyBatchState state, int curLevleId, int enemyBacth)
	{
		// Only levels whose id_sta is at most 30 are reported. The wave number is sent 1-based, so
		// batch 0 of level 1001 gives "1001_1".
		int id_sta = DataCenter.Instance.LevelAttrDB[curLevleId].id_sta;
		if (id_sta <= 30)
		{
			tables.Clear();
			tables.Add(data1, state.ToString());
			tables.Add(data2, curLevleId + "_" + (enemyBacth + 1));
			tables.Add(data3, (UnityEngine.Time.time - recordTime).ToString());
			Report("Level_progress2", tables);
		}
	}

	public static void StatisticsEndlessEnemyBatchState(int batch, EnemyBatchState state)
	{
	}

	public static void StatisticsEndlessEnter(ChapterState state)
	{
	}

	public static void StatisticsPvpInfor(PvpState state, int score, int kill, int death)
	{
		tables.Clear();
		tables.Add(data1, state.ToString());
		tables.Add(data2, score.ToString());
		tables.Add(data3, kill + "_" + death);
		Report("PVP", tables);
	}

	public static void StatisticsPvpEnter(ChapterState state)
	{
		tables.Clear();
		tables.Add(data1, state.ToString());
		if (state == ChapterState.Enter)
		{
			tables.Add(data2, "0");
		}
		else
		{
			tables.Add(data2, (UnityEngine.Time.time - recordTime).ToString());
		}
		Report("PVP", tables);
	}

	public static void StatisticsSeekTreasure(ChapterState state, int getTreasureCount)
	{
		tables.Clear();
		if (!IsPay)
		{
			// A player counts as paying once TotalCostRMB is above zero.
			IsPay = CurrencyMgr.Instance.TotalCostRMB > 0f;
		}
		tables.Add(data1, state.ToString());
		tables.Add(data2, getTreasureCount.ToString());
		tables.Add(data3, IsPay.ToString());
		Report("Seek_treasure", tables);
	}

	public static void StatisticsBuyGun(string gunName, int curLevel, int gunCount)
	{
		tables.Clear();
		tables.Add(data1, gunName);
		tables.Add(data2, curLevel.ToString());
		tables.Add(data3, gunCount.ToString());
		Report("get_gun", tables);
	}

	public static void StatisticsStrengthGun(string gunName, int strenLevel, StrenghtType type)
	{
		tables.Clear();
		tables.Add(data1, gunName);
		tables.Add(data2, strenLevel.ToString());
		tables.Add(data3, type.ToString());
		Report("strengthen_gun", tables);
	}

	public static void StatisticsUpstartGun(string gunName, int strenLevel, StrenghtType type)
	{
		tables.Clear();
		tables.Add(data1, gunName);
		tables.Add(data2, strenLevel.ToString());
		tables.Add(data3, type.ToString());
		Report("Rising_gun", tables);
	}

	public static void StatisticsBuyPoint(string name, int curLevel)
	{
		tables.Clear();
		tables.Add(data1, name);
		tables.Add(data2, curLevel.ToString());
		tables.Add(data3, buyPointType.ToString());
		Report("buy_paypoint", tables);
	}

	/// <summary>
	/// For gun buy, strengthen and rising, data3 joins changeType and changeItemName, e.g.
	/// "BuyGun_" plus the item name. changeType is reset to None afterwards, so the next report
	/// falls back to None unless a caller sets it again. changeItemName is not reset.
	/// </summary>
	public static void StatisticsMoneyChange(int num)
	{
		tables.Clear();
		tables.Add(data1, moneyType.ToString());
		tables.Add(data2, num.ToString());
		if (changeType == ChangeType.BuyGun || changeType == ChangeType.StrenghtGun || changeType == ChangeType.RisingGun)
		{
			tables.Add(data3, changeType + "_" + changeItemName);
		}
		else
		{
			tables.Add(data3, changeType.ToString());
		}
		Report("money_change", tables);
		changeType = ChangeType.None;
	}

	public static void StatisticsItemChange(int id, int num)
	{
	}

	public static void StatisticsRoleChange(string name, int curid, int num)
	{
	}

	public static void StatisticsGuideChange(int guide)
	{
		tables.Clear();
		tables.Add(data1, guide.ToString());
		Report("guide", tables);
	}

	public static void StatisticsDailytask(string name, int cur, int active)
	{
	}

	public static void StatisticsActivityButton(string name)
	{
		// data2 holds the highest unlocked level id, or the interned "0" when no level is
		// unlocked.
		LevelAttr highestUnlockLevel = LevelPatternMgr.Instance.GetHighestUnlockLevel();
		tables.Clear();
		tables.Add(data1, name);
		if (highestUnlockLevel != null)
		{
			tables.Add(data2, highestUnlockLevel.id.ToString());
		}
		else
		{
			tables.Add(data2, ConstStringTable.GetNumIntern(0));
		}
		Report("activity_button", tables);
	}

	public static void StatisticsPayTime(string netType, string payType, string payTime)
	{
		tables.Clear();
		tables.Add(data1, netType);
		tables.Add(data2, payType);
		tables.Add(data3, payTime);
		Report("paytime", tables);
	}

	public static void StatisticsJieKou(string result)
	{
	}

	/// <summary>
	/// Each good is written as "id:count;", so goods 5×3 and 7×1 give "5:3;7:1;". An empty array
	/// sends an empty string.
	/// </summary>
	public static void StatisticsCdkey(GoodsFactory.GoodsStandard[] goodsArray)
	{
		tables.Clear();
		StringBuilder stringBuilder = StringBuilderCache.Acquire(256);
		for (int i = 0; i < goodsArray.Length; i++)
		{
			stringBuilder.Append((int)goodsArray[i].GoodsID);
			stringBuilder.Append(":");
			stringBuilder.Append((int)goodsArray[i].Number);
			stringBuilder.Append(";");
		}
		tables.Add(data1, stringBuilder.ToString());
		Report("Cdkey", tables);
	}

	public static void StatisticsGun(string name)
	{
		// data3 falls back to the interned "0" when no level is unlocked.
		LevelAttr highestUnlockLevel = LevelPatternMgr.Instance.GetHighestUnlockLevel();
		tables.Clear();
		tables.Add(data1, name);
		tables.Add(data2, obtainType.ToString());
		if (highestUnlockLevel != null)
		{
			tables.Add(data3, highestUnlockLevel.id.ToString());
		}
		else
		{
			tables.Add(data3, ConstStringTable.GetNumIntern(0));
		}
		// The reset is safe before Report because obtainType was already turned into a string in
		// data2.
		obtainType = ObtainType.None;
		Report("gun", tables);
	}

	/// <summary>
	/// For melee, data2 and data3 hold the clearance and own kills. For escape, data1 is replaced
	/// with "chiji" and data2 holds the clearance. Any other level type sends only data1.
	/// </summary>
	public static void StatisticsLuanDou(LevelType levelType, ClearanceType clearanceType, int ownKill)
	{
		tables.Clear();
		tables.Add(data1, levelType.ToString());
		if (levelType == LevelType.Level_Melee_type)
		{
			tables.Add(data2, clearanceType.ToString());
			tables.Add(data3, ownKill.ToString());
		}
		if (levelType == LevelType.Level_Escape_Type)
		{
			tables[data1] = "chiji";
			tables.Add(data2, clearanceType.ToString());
		}
		Report("luandou", tables);
	}

	public static void StatisticsBossChallenge(ChapterState state, int levelID)
	{
		tables.Clear();
		tables.Add(data1, levelID.ToString());
		tables.Add(data2, state.ToString());
		Report("bosschallenge", tables);
	}

	public static void StatistcsPVP_Battle(string model, ChapterState state, string score)
	{
		tables.Clear();
		tables.Add(data1, model);
		tables.Add(data2, state.ToString());
		tables.Add(data3, score);
		Report("pvp_battle", tables);
	}

	public static void StatistcsUI_Exchange(string id, bool isCancle, string where_level)
	{
		tables.Clear();
		tables.Add(data1, id);
		// The value is inverted: a call that was not cancelled sends "yes", a cancelled one sends
		// "no".
		tables.Add(data2, (!isCancle) ? "yes" : "no");
		tables.Add(data3, where_level);
		Report("ui_exchange", tables);
	}

	public static void StatistcsClientLog(string des)
	{
		tables.Clear();
		tables.Add(data1, des);
		Report("client_log", tables);
	}

	public static void StatistcsGunking(int win, int payType)
	{
	}

	public static void StatistcsLottery(string lotteryName)
	{
	}

	private void BacthOver(int batchGroupID, int batchIndex)
	{
		// batchIndex is used as the wave index. The group id is ignored.
		StatisticsEnemyBatchState(EnemyBatchState.Death, LevelSys.Instance.GetCurLevelID(), batchIndex);
	}

	private void BatchStart(int nGroupID, int nFlockID, int nTriggerCount)
	{
		// nFlockID serves as the wave index, and the group id and trigger count are ignored. Both
		// trigger messages route here, so each one yields its own Born event.
		StatisticsEnemyBatchState(EnemyBatchState.Born, LevelSys.Instance.GetCurLevelID(), nFlockID);
	}
}
