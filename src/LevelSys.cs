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

    // An enemy agent of the role at the position, with its weapons, AI and sensors, listed in the game zone.
    public Agent CreateEnemy(RoleAttr role, Vector3 pos)
    {
        GameObject go = new GameObject("Enemy");
        go.transform.position = pos;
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
        GameZone.Instance.Enemies.Add(agent);
        return agent;
    }

    // The hero comes back to life.
    public void Realive()
    {
        Hero.Realive();
    }

    // Whether grenades and cures may be used, and the living agents of the zone.
    public bool Grenades = true, Cure = true;

    public bool CanUseGrenades() { return Grenades; }
    public bool CanUseCure() { return Cure; }
    public System.Collections.Generic.List<Agent> GetAllAliveNPC() { return GameZone.Instance.Enemies.FindAll(a => a.IsAlive); }
    public System.Collections.Generic.List<Agent> GetAllEnemysUnObj() { return GameZone.Instance.Enemies.FindAll(a => a.IsAlive && !a.IsFriend(Hero)); }
}
