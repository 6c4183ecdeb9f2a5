// Stand-in for the level system: the current level's type, play mode, hero, owner and the enemies' target.
using UnityEngine;

public class LevelSys : MonoBehaviour
{
    public static LevelSys Instance;
    public LevelType LevelType;
    public PlayMode PlayMode = new PlayMode();
    public Agent Hero, CurOwner, EnemysTarget;
    public int CurLevelID;

    void Awake()
    {
        Instance = this;
        Messenger.AddListener<Agent, AgentActionDeath>("MSG_ENEMY_DEATH", OnEnemyDeath);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<Agent, AgentActionDeath>("MSG_ENEMY_DEATH", OnEnemyDeath);
    }

    // An enemy killed by the hero counts toward the points-exchange event's kill task (none without the event center).
    void OnEnemyDeath(Agent agent, AgentActionDeath death)
    {
        if (death.Attacker == Hero && OperateCenter.Instance != null)
            SorceExchangeMag.Ins.AddTaskIntegral(SorceExchangeMag.TaskType.Kill);
    }

    public LevelType GetLevelType() { return LevelType; }
    public PlayMode GetPlayMode() { return PlayMode; }
    public Agent GetHero() { return Hero; }
    public Agent GetCurOwner() { return CurOwner; }
    public Agent GetEnemysTarget() { return EnemysTarget; }
    public int GetCurLevelID() { return CurLevelID; }

    // The play mode's components run once a frame.
    void Update()
    {
        PlayMode.Update();
    }

    public LevelAttr GetCurLevelAttr() { return DataCenter.Instance.LevelAttrDB[CurLevelID]; }

    // An enemy agent of the role at the position, with its body's hit zone, weapons, AI and sensors, listed in
    // the game zone.
    public Agent CreateEnemy(RoleAttr role, Vector3 pos)
    {
        GameObject go = new GameObject(role.EAttr.name ?? "Enemy");
        go.transform.position = pos;
        GameObject body = new GameObject("Body", typeof(BoxCollider), typeof(HitZone));
        body.layer = ObjectLayer.HitZone;
        body.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        body.transform.SetParent(go.transform, false);
        body.transform.localPosition = Vector3.up;
        Agent agent = go.AddComponent<AgentHuman>();
        agent.Team = TeamType.Bad;
        agent.BlackBoard.ModelData = role;
        agent.BlackBoard.Health = agent.BlackBoard.BaseSetup.MaxHealth = role.EAttr.hp;
        ComponentWeapons weapons = go.AddComponent<ComponentWeapons>();
        weapons.hand = new GameObject("hand").transform;
        weapons.hand.SetParent(go.transform, false);
        foreach (GunData gun in role.defaultWeapons) weapons.Weapons.Add(new WeaponBase { WeaponData = gun });
        go.AddComponent<ComponentEnemy>();
        agent.SensorsComponent = go.AddComponent<ComponentSensors>();
        agent.SensorsComponent.Sensor = ComponentSensors.SensorType.EyesAI;
        GameZone.Instance.Enemies.Add(agent);
        return agent;
    }

    // The level's start: its type from its row, its data from its file, the hero at its birth point, its switch
    // points, its victory condition, and the enemies of its first flock, whose wave is born (in an escape level the
    // match's players instead, at its spare points); the level's entry is reported.
    public LevelDataInfo StartLevel(int levelId)
    {
        CurLevelID = levelId;
        LevelAttr attr = GetCurLevelAttr();
        LevelType = attr.levelType;
        LevelDataInfo level = LevelBatchDataCenter.CreateLevelObjectWithFile(attr.levelDataName);
        Hero.Transform.position = level.birth[0].Position;
        foreach (LevelSceneSwitch levelSwitch in level.SceneSwitchs)
        {
            GameObject go = new GameObject("Switch" + levelSwitch.switchID);
            go.SetActive(false);
            go.transform.position = levelSwitch.normalAttr.Position;
            go.AddComponent<BaseSwitch>().switchID = levelSwitch.switchID;
            go.SetActive(true);
        }
        if (!string.IsNullOrEmpty(attr.victory))
        {
            VictoryCondition condition = new VictoryCondition { id = (VictoryConditionType)System.Enum.Parse(typeof(VictoryConditionType), attr.victory), param = attr.victoryParam.Split(',') };
            PlayMode.AddComponent(new CustomVictoryComp { curCondition = condition });
        }
        if (LevelType == LevelType.Level_Escape_Type)
        {
            // The first air drop lands two minutes in.
            PlayMode.AddComponent(new BattleDropComp { ParadropAt = Time.time + 120 });
            PlayMode.AddComponent(new EscapeComp());
            PlayMode.AddComponent(new EscapeEnemyComp());
        }
        else foreach (LevelEnemy enemy in level.Flock[0].Enemy)
        {
            Agent agent = CreateEnemy((RoleAttr)RoleAttr.Create(enemy.RoleID, false).Clone(), enemy.normalAttr.Position);
            Utility_GameObject.SetObjectPosion(agent.GameObject, enemy.normalAttr.Position, enemy.normalAttr.Rotate, enemy.normalAttr.Scale);
            agent.BlackBoard.Desires.Rotation = agent.Transform.rotation;
        }
        DataStatistics.recordTime = Time.time;
        DataStatistics.StatisticsChapterState(ChapterState.Enter, levelId);
        Messenger.Broadcast("MSG_LEVEL_TRIGGER_DONE", 0, 0, 1);
        return level;
    }

    // The hero comes back to life, which is announced.
    public void Realive()
    {
        Hero.Realive();
        Messenger.Broadcast<Agent>("MSG_PLAYER_REALIVE", Hero);
    }

    // Whether grenades and cures may be used, and the living agents of the zone.
    public bool Grenades = true, Cure = true;

    public bool CanUseGrenades() { return Grenades; }
    public bool CanUseCure() { return Cure; }
    public System.Collections.Generic.List<Agent> GetAllAliveNPC() { return GameZone.Instance.Enemies.FindAll(a => a.IsAlive); }
    public System.Collections.Generic.List<Agent> GetAllEnemysUnObj() { return GameZone.Instance.Enemies.FindAll(a => a.IsAlive && !a.IsFriend(Hero)); }
}
