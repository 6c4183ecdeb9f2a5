/*
 * Gathers shared level-editing definitions: folder path constants, the FlockIndex struct that
 * locates a monster by flock and position, and a MonoBehaviour that tags a scene object with what
 * it edits. LevelEditDataAttr carries an EditType, a role ID and a FlockIndex, and GetObjectName
 * maps the type to a name string.
 */
using UnityEngine;

public class LevelDefine
{
    public const string EDITER_FOLDER_ROOT = "LocalConfig/";
    public const string SUB_LEVEL_BIN_PATH_EX = "LocalConfig/SubLevelData";
    /// <summary>
    /// Built from EDITER_FOLDER_ROOT, giving "LocalConfig/SubLevelData/". SUB_LEVEL_BIN_PATH_EX is
    /// the same path without the trailing slash, and the ASSERT form prefixes "Assets/Resources/".
    /// </summary>
    public const string SUB_LEVEL_BIN_PATH = EDITER_FOLDER_ROOT + "SubLevelData/";
    public const string SUB_LEVEL_BIN_PATH_ASSERT = "Assets/Resources/" + SUB_LEVEL_BIN_PATH;
    
}

[System.Serializable]
public struct FlockIndex
{
    /// <summary>
    /// Position in a flock array; GetMosnter and GetFeildMosnter in LevelDataInfo pair it with
    /// _index, which is the position within that flock's Enemy array.
    /// </summary>
    public int _flockId;
    public int _index;
    /// <summary>
    /// Set to -1 when the constructor is not given a value.
    /// </summary>
    public int _patrolId;

    public FlockIndex(int flockId, int index, int patrolId = -1, int groupId = 0)
    {
        _flockId = flockId;
        _index = index;
        _patrolId = patrolId;
    }

    private bool Equal(FlockIndex index)
    {
        return _flockId == index._flockId && _index == index._index;
    }

    /// <summary>
    /// Orders by flock first, then by position within the flock, returning the raw difference. For
    /// example, (2, 5) against (2, 3) gives 2, and (1, 9) against (2, 0) gives -1. _patrolId takes
    /// no part.
    /// </summary>
    public int CompareTo(FlockIndex index)
    {
        if (index._flockId != _flockId)
        {
            return _flockId - index._flockId;
        }
        else
        {
            return _index - index._index;
        }
    }
}

public class LevelEditDataAttr : MonoBehaviour
{
    public enum EditType
    {
        [StaticCaption("主角")]
	    Player = 0 ,
        [StaticCaption("怪物")]
		Enemy = 1 ,
        [StaticCaption("怪群触发器")]
        Trigger =2, 
        [StaticCaption("场景怪")]
        SceneEnemy = 3,
        [StaticCaption("怪群")]
		SceneFlock = 4,
        [StaticCaption("阻挡点")]
		SceneBlock = 5 ,
        [StaticCaption("怪群组")]
		SceneFlockGroup = 6 ,
        [StaticCaption("跳转点")]
		SceneSwitch = 7,
        [StaticCaption("巡逻点")]
		PatrolPoint = 8 ,
        [StaticCaption("备用组")]
		SpareGroup = 9 ,
        [StaticCaption("备用点")]
		SparePoint = 10 ,
        [StaticCaption("NPC")]
        NPC=11,
        [StaticCaption("Npc巡逻点")]
        NpcPatrolPoint=12,
        /// <summary>
        /// Members from here on have no explicit value and continue the numbering, so SafeArea is
        /// 13 and RandomBox is 17.
        /// </summary>
        [StaticCaption("安全区")]
        SafeArea,
        [StaticCaption("野外怪群触发器")]
        FieldTrigger,
        [StaticCaption("野外怪群")]
        FeildEnemyFlock,
        [StaticCaption("野外怪")]
        FieldEnemy,
        [StaticCaption("随机宝箱")]
        RandomBox,

    }

    public EditType editType;
    public int RoleID;
    public bool ValidFlag;
    /// <summary>
    /// Starts at flock -1 and index -1, which GetFlock and GetFeildFlock treat as out of range and
    /// answer with null.
    /// </summary>
    public FlockIndex IndexID = new FlockIndex(-1, -1, -1, 0);
    public int nGroupID;

    public string GetName()
    {
        return GetObjectName(this.editType);
    }

    /// <summary>
    /// Returns a fixed prefix, which ends in an underscore for each listed type except Player.
    /// SafeArea, FieldTrigger, FeildEnemyFlock, FieldEnemy and RandomBox have no case and fall to
    /// the default, which logs an error and returns "UNKNOW".
    /// </summary>
    public static string GetObjectName(EditType type)
    {
        switch (type)
        {
            case EditType.Player:
                return "Player";
            case EditType.Enemy:
                return "Enemy_";
            case EditType.Trigger:
                return "TriggerObject_";
            case EditType.SceneEnemy:
                return "SceneEnemy_";
            case EditType.SceneFlock:
                return "SceneFlock_";
            case EditType.SceneBlock:
                return "SceneBlock_";
            case EditType.SceneFlockGroup:
                return "SceneFlockGroup_";
            case EditType.SceneSwitch:
                return "SceneSwitch_";
            case EditType.PatrolPoint:
                return "PatrolPoint_";
            case EditType.NpcPatrolPoint:
                return "NpcPatrolPoint_";
            case EditType.SpareGroup:
                return "SpareGroup_";
            case EditType.SparePoint:
                return "SparePoint_";
            case EditType.NPC:
                return "NPC_";

            default:
                LuaInterface.Debugger.LogError("invalid edit type" + type);
                return "UNKNOW";
        }
    }
}
