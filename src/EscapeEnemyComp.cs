/*
 * Runs the opponents of an escape match, where each matched player, the local hero included, is
 * placed at a spawn point and respawned a few seconds after dying. Initialize reads the level's
 * spawn points, spawns one agent per match entry, gives each a marker arrow and subscribes to
 * death and victory messages. The death handlers queue an agent with a timestamp when EscapeComp
 * accepts the reset. Update releases expired spawn-point locks and respawns due agents through the
 * same point picker. The shared state is two pairs of parallel lists, point/lock-time and
 * agent/due-time, whose indices must stay aligned.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using LuaInterface;

public class EscapeEnemyComp : ModeCompBase {
    //逃离边界出生点
    List<NormalAttr> birthPoints = new List<NormalAttr>();
    //野外玩家处理
    Dictionary<Agent, MatchPlayer> matchAgentDict = new Dictionary<Agent, MatchPlayer>();
    //匹配玩家小箭头
    Dictionary<Agent, GameObject> agentArrowDict = new Dictionary<Agent, GameObject>();
    /// <summary>
    /// Paired index by index with bornLockList: entry j of one belongs to entry j of the other.
    /// </summary>
    Dictionary<Agent, int> ResetDict = new Dictionary<Agent, int>();
    List<Agent> Agentlist=new List<Agent>();
    //缓存出生点,防止0.1s延迟后重复出生
    List<NormalAttr> cacheBirthList;
    /// <summary>
    /// Paired index by index with cacheBirthList: each entry is the time at which the point at the
    /// same index may be picked again.
    /// </summary>
    List<float> birthLockList;
    //缓存玩家,解决0.1s后每重生一个玩家,防止玩家出现在刀子身边被屠
    List<Agent> cacheAgentList;
    List<float> bornLockList;
    /// <summary>
    /// Delay in seconds between an accepted death and the respawn in Update.
    /// </summary>
    float waitBornTime = 5;

    public ObscuredInt MonstersKilled = 0;

    LevelSys levelSys;
    LevelAttr curLevelAttr;
    EscapeComp ecapeComp;

    int matchListCount;
    bool GameOver = false;

    public override void Initialize() {
        base.Initialize();

        m_type = ModeComponentType.COMP_ESCAPE_ENEMY;
        // Fetched before any actor is created, because CreateActor registers each agent with this
        // component.
        ecapeComp = LevelSys.Instance.GetPlayMode().GetComponent<EscapeComp>(ModeComponentType.COMP_ESCAPE);
        
        levelSys = LevelSys.Instance;
        curLevelAttr = levelSys.GetCurLevelAttr();
        List<MatchPlayer> matchData = MatchDataMgr.Instance.GetMatchDataList();
        matchListCount = matchData.Count;
        // Must run before the caches are sized and before any actor is spawned, since both read
        // birthPoints.
        GenerateBirthPoints();

        cacheBirthList = new List<NormalAttr>(birthPoints.Count);
        birthLockList = new List<float>(birthPoints.Count);
        cacheAgentList = new List<Agent>(matchListCount);
        bornLockList = new List<float>(matchListCount);

        // Agentlist is still the empty field initializer here, so these first picks are scored by
        // the random term alone.
        for (int i = 0; i < matchListCount; i++) {
            CreateActor(matchData[i], RamdomBirthPoint());
        }
        Agentlist = new List<Agent>(matchAgentDict.Keys);
        // Arrows are added only after every actor exists, and the message listeners only after
        // that, because the death handlers index agentArrowDict by agent.
        Dictionary<Agent, MatchPlayer>.Enumerator enumerator = matchAgentDict.GetEnumerator();
        while (enumerator.MoveNext()) {
            agentArrowDict.Add(enumerator.Current.Key, AddArrow(enumerator.Current.Key.Transform, false));
        }
        enumerator.Dispose();

        Messenger.AddListener<Agent, AgentActionDeath>("MSG_ENEMY_DEATH", onMSG_ENEMY_DEATH);
        Messenger.AddListener<Agent, AgentActionDeath>("MSG_PLAYER_DEATH", onMSG_PLAYER_DEATH);
        Messenger.AddListener<LevelType, int>("MSG_BATTLE_VICTORY", StopReborn);
    }

    public override void Uninitialize() {
        base.Uninitialize();

        Messenger.RemoveListener<Agent, AgentActionDeath>("MSG_ENEMY_DEATH", onMSG_ENEMY_DEATH);
        Messenger.RemoveListener<Agent, AgentActionDeath>("MSG_PLAYER_DEATH", onMSG_PLAYER_DEATH);
        Messenger.RemoveListener<LevelType, int>("MSG_BATTLE_VICTORY", StopReborn);
    }

    void onMSG_PLAYER_DEATH(Agent agent, AgentActionDeath actionDeath) {
        if (ecapeComp.GameOver) {
            return;
        }
        // Only a reset accepted by EscapeComp is queued. The agent is then respawned about
        // waitBornTime seconds later, for example at 15 for a death at 10.
        if (ecapeComp.DeathResetToBorn(agent, actionDeath, matchAgentDict[actionDeath.Attacker])) {
            cacheAgentList.Add(agent);
            bornLockList.Add(Time.time + waitBornTime);
        }
        agentArrowDict[agent].SetActive(false);

        // Passes false for this death; ResetToBorn passes true when it revives the owner.
        BattleMgr.Ins.ProccessPVPReborn(false);
    }

    void onMSG_ENEMY_DEATH(Agent agent, AgentActionDeath actionDeath) {
        if (ecapeComp.GameOver) {
            return;
        }
        // Only kills made by the owning agent are counted.
        if (actionDeath.Attacker.IsOwner) {
            MonstersKilled++;
        }
     
        if(   ecapeComp.DeathResetToBorn(agent, actionDeath, matchAgentDict[agent])) {
            cacheAgentList.Add(agent);
            bornLockList.Add(Time.time + waitBornTime);
        }
        agentArrowDict[agent].SetActive(false);
    }


    public override void Update() {
        base.Update();
        // Set by the victory message. From then on, neither locks nor pending respawns are
        // processed, so agents still queued stay dead.
        if (GameOver) {
            return;
        }
        try {
            // Walks backwards so that RemoveAt does not shift entries not yet visited. A point
            // picked at t=12 is released once Time.time reaches 17.
            for (int i = birthLockList.Count - 1; i >= 0; i--) {
                if (birthLockList[i] <= Time.time) {
                    birthLockList.RemoveAt(i);
                    cacheBirthList.RemoveAt(i);
                }
            }

            // Same backward walk as above. Entries are removed from both lists together to keep
            // agent and due time aligned.
            for (int j = bornLockList.Count - 1; j >= 0; j--) {
                if (bornLockList[j] <= Time.time) {
                    ResetToBorn(cacheAgentList[j]);
                    bornLockList.RemoveAt(j);
                    cacheAgentList.RemoveAt(j);
                }
            }
        }
        catch (System.Exception e) {
            Debugger.LogError(e.ToString());
            Debugger.LogError("maybe lock the game,plese restart game");
        }
    }

    /// <summary>
    /// Spare points are preferred. The level's birth points are used only when no spare points were
    /// read.
    /// </summary>
    void GenerateBirthPoints() {
        LevelDataInfo curLevel = LevelBatchDataCenter.CreateLevelObjectWithFile(curLevelAttr.levelDataName);
        if (curLevel != null && curLevel.sparePoints != null) {
            for (int i = 0; i < curLevel.sparePoints.Length; i++) {
                birthPoints.Add(curLevel.sparePoints[i]);
            }
        }
        // A level without spare points has its players born at its birth points.
        if (birthPoints.Count == 0 && curLevel != null && curLevel.birth != null) {
            birthPoints.AddRange(curLevel.birth);
        }
    }

    /// <summary>
    /// Per-point scoring record shared by the spawn picker and the hiding-place picker.
    /// </summary>
    private class HiddenInfo
    {
        public int id;
        public Vector3 pos;
        public int enemNem;
        public int orderNum;
        public int maxNum;
    }

    /// <summary>
    /// Scores every point by the agents within 20 units plus a random 0, 1 or 2, then takes the
    /// lowest score. For example, a point with one agent nearby and a roll of 2 scores 3 and loses
    /// to a point with two agents nearby and a roll of 0. Throws if birthPoints is empty.
    /// </summary>
    NormalAttr RamdomBirthPoint() {
     

        List<HiddenInfo> listy = new List<HiddenInfo>();
        for (int i= 0; i < birthPoints.Count;i++)
        {
            NormalAttr point = birthPoints[i];
            HiddenInfo info = new HiddenInfo();
            int nearbyCount = 0;
            for (int a = 0; a < Agentlist.Count;a++)
            {
                if (Vector3.Distance(point.Position, Agentlist[a].transform.position)< 20)
                {
                    nearbyCount++;
                }
            }
            info.id = i;
            info.pos = point.Position;
            info.enemNem = nearbyCount + UnityEngine.Random.Range(0,3);
            
            listy.Add(info);
        }

        // Sorts ascending by score. Ties have no fixed order.
        listy.Sort((a, b) => { return a.enemNem - b.enemNem; });

        NormalAttr curPoint = birthPoints[listy[0].id];
        int index = 1;
        // Skips points still locked in cacheBirthList. If every point is locked, the least crowded
        // point is taken all the same.
        while (cacheBirthList.Contains(curPoint)) {
            if (index >= listy.Count) {
                curPoint = birthPoints[listy[0].id];
                break;
            }
            curPoint = birthPoints[listy[index].id];
            index++;
        }
        // Locks the chosen point for 5 seconds so that several respawns in a row do not stack on
        // it.
        cacheBirthList.Add(curPoint);
        birthLockList.Add(Time.time + 5);
        return curPoint;
    }
    // 隐藏点
    List<HiddenInfo> Hiddenlisy = new List<HiddenInfo>();
    bool isinitHiddenInfo = false;
    /// <summary>
    /// Counts nearby agents once, at first use. Later movement is not reflected. orderNum starts at
    /// 0, so maxNum starts equal to the nearby count.
    /// </summary>
    public void initHiddenInfo()
    {
        for (int i = 0; i < birthPoints.Count; i++)
        {
            NormalAttr point = birthPoints[i];
            HiddenInfo info = new HiddenInfo();
            int nearbyCount = 0;
            for (int a = 0; a < Agentlist.Count; a++)
            {
                if (Vector3.Distance(point.Position, Agentlist[a].transform.position) < 20)
                {
                    nearbyCount++;
                }
            }
            info.pos = point.Position;
            info.enemNem = nearbyCount;
            info.maxNum = info.enemNem + info.orderNum;

            Hiddenlisy.Add(info);
        }
    }

    /// <summary>
    /// Returns the point with the lowest count plus times already handed out, then raises its
    /// count. For example, with A at 0 nearby and B at 1, the first call returns A, which then ties
    /// with B at 1. Throws if there are no points.
    /// </summary>
    public Vector3 GetHiddenPlace()
    {
        if (!isinitHiddenInfo)
        {
            isinitHiddenInfo = true;
            initHiddenInfo();
        }
       Hiddenlisy.Sort((a, b) => { return a.maxNum - b.maxNum; });
        Hiddenlisy[0].orderNum += 1;
        Hiddenlisy[0].maxNum = Hiddenlisy[0].enemNem + Hiddenlisy[0].orderNum;
        return Hiddenlisy[0].pos;
    }


    /// <summary>
    /// The owner reuses the level's hero, and others are built as enemies. The object is
    /// deactivated while it is moved, then reactivated.
    /// </summary>
    void CreateActor(MatchPlayer matchData, NormalAttr birth) {
        if (matchData.isOwn) {
            Agent agent = LevelSys.Instance.GetHero();
            agent.GameObject.SetActive(false);
            Utility_GameObject.SetObjectPosion(agent.GameObject, birth.Position, birth.Rotate, birth.Scale);
            agent.Team = TeamType.Good;
            agent.BlackBoard.Desires.Rotation = agent.Transform.rotation;
            agent.GameObject.SetActive(true);
           
            matchAgentDict.Add(agent, matchData);

            ecapeComp.AddAgent(agent);
        }
        else {
            RoleAttr roleAttr = (RoleAttr.Create(matchData.model_id, false)).Clone() as RoleAttr;
            roleAttr.EAttr.hp = matchData.hp;
            GunData gunData = new GunData();
            // gun_id packs two values: 2015 gives 2 for the weapon and 15 for the second argument.
            gunData.EnemyInit(matchData.gun_id / 1000, matchData.gun_id % 1000);
            roleAttr.defaultWeapons.Add(gunData);
            roleAttr.defaultWeapons[0] = gunData;

            Agent agent = LevelSys.Instance.CreateEnemy(roleAttr, birth.Position);

            agent.WeaponComponent.SwitchWeapons(matchData.gun_id / 1000);
            agent.WeaponComponent.GetCurrentWeapon().SetDamage(matchData.damage);
            // Team None, unlike the hero's Good.
            agent.Team = TeamType.None;
            UnGfx.SetLayerRecursively(agent.WeaponComponent.hand, agent.GameObject.layer);

            ComponentEnemy com = agent.GameObject.GetComponent<ComponentEnemy>();
            GameObject.Destroy(com);

            // Keeps the dead body from being removed, so that the same agent can be reused on
            // respawn.
            agent.BlackBoard.BaseSetup.disappearTime = float.MaxValue;
            if (com != null) {
                //AI
                GameObject.Destroy(com);
                ComponentRobotMelee ai = agent.GameObject.AddComponent<ComponentRobotMelee>();
                ai.GenAIData(matchData.ai_id);
            }
            //感知
            ComponentSensors sensor = agent.GameObject.GetComponent<ComponentSensors>();
            GameObject.Destroy(sensor);
            if (sensor != null) {
                GameObject.Destroy(sensor);
                PvPComponentSensors offlineSensor = agent.GameObject.AddComponent<PvPComponentSensors>();
                agent.SensorsComponent = offlineSensor;
            }

            agent.GameObject.SetActive(false);
            Utility_GameObject.SetObjectPosion(agent.GameObject, birth.Position, birth.Rotate, birth.Scale);
            agent.GameObject.SetActive(true);


            matchAgentDict.Add(agent, matchData);
            ecapeComp.AddAgent(agent);
        }
    }

    /// <summary>
    /// Moves the agent to a freshly picked point and shows its arrow again. The owner is revived
    /// only if it is dead and not already reviving. Other agents are revived and announced with
    /// MSG_ENEMY_BORN.
    /// </summary>
    void ResetToBorn(Agent agent) {
        NormalAttr curPoint = RamdomBirthPoint();
        agent.GameObject.SetActive(false);
        Utility_GameObject.SetObjectPosion(agent.GameObject, curPoint.Position, curPoint.Rotate, curPoint.Scale);
        agent.BlackBoard.Desires.Rotation = agent.Transform.rotation;
        agent.GameObject.SetActive(true);
        agentArrowDict[agent].SetActive(true);

        if (agent.IsOwner) {
            if (!agent.BlackBoard.bRealiving && agent.BlackBoard.Health <= 0) {
                LevelSys.Instance.Realive();
                BattleMgr.Ins.ProccessPVPReborn(true);
            }
        }
        else {
            agent.Realive();
            Messenger.Broadcast<Agent>("MSG_ENEMY_BORN", agent);
        }

    }

    /// <summary>
    /// Scans every entry and returns the last agent whose value equals player, or null if none
    /// does.
    /// </summary>
    public Agent GetAgent(MatchPlayer player) {
        Agent retAgent = null;
        Dictionary<Agent, MatchPlayer>.Enumerator enumerator = matchAgentDict.GetEnumerator();
        while (enumerator.MoveNext()) {
            KeyValuePair<Agent, MatchPlayer> kvp = enumerator.Current;
            if (kvp.Value == player) {
                retAgent = enumerator.Current.Key;
            }
        }
        enumerator.Dispose();
        return retAgent;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an agent that was not spawned here.
    /// </summary>
    public MatchPlayer GetMatchData(Agent agent) {
        return matchAgentDict[agent];
    }

    void StopReborn(LevelType levelType, int levelID) {
        GameOver = true;
    }

    /// <summary>
    /// Loads and attaches a marker 2 units above the parent at double scale, showing the red child
    /// when IsFriend is false and the green one when it is true. Every caller here passes false.
    /// </summary>
    GameObject AddArrow(Transform parent, bool IsFriend) {
        GameObject mArrow = GameObject.Instantiate(Resources.Load("Prefabs/Effect/AentArrow")) as GameObject;
        UnGfx.Attach(parent, mArrow.transform, false);
        mArrow.transform.localPosition = new Vector3(0, 2, 0);
        mArrow.transform.localScale = Vector3.one * 2;
        mArrow.transform.Find("red").gameObject.SetActive(!IsFriend);
        mArrow.transform.Find("green").gameObject.SetActive(IsFriend);
        return mArrow;
    }
}
