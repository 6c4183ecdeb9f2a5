// Stand-in for the level system: the current level's type, play mode, hero, owner and the enemies' target.
using UnityEngine;

public class LevelSys : MonoBehaviour
{
    public static LevelSys Instance;
    public LevelType LevelType;
    public PlayMode PlayMode = new PlayMode();
    public Agent Hero, CurOwner, EnemysTarget;

    void Awake()
    {
        Instance = this;
    }

    public LevelType GetLevelType() { return LevelType; }
    public PlayMode GetPlayMode() { return PlayMode; }
    public Agent GetHero() { return Hero; }
    public Agent GetCurOwner() { return CurOwner; }
    public Agent GetEnemysTarget() { return EnemysTarget; }

    // The level's id, whether grenades and cures may be used, and the living agents of the zone.
    public int CurLevelID;
    public bool Grenades = true, Cure = true;

    public LevelAttr GetCurLevelAttr() { return DataCenter.Instance.LevelAttrDB[CurLevelID]; }
    public bool CanUseGrenades() { return Grenades; }
    public bool CanUseCure() { return Cure; }
    public System.Collections.Generic.List<Agent> GetAllAliveNPC() { return GameZone.Instance.Enemies.FindAll(a => a.IsAlive); }
    public System.Collections.Generic.List<Agent> GetAllEnemysUnObj() { return GameZone.Instance.Enemies.FindAll(a => a.IsAlive && !a.IsFriend(Hero)); }
}
