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
}
