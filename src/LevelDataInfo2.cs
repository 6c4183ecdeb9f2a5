/*
 * Defines a second form of level data, whose flocks hold LevelEnemy2 monsters with patrol data and
 * a trigger, alongside NPC and trigger records. LevelFlock2 keeps Enemy and EnemyCount in step
 * through LevelDataCommFunc. It starts with, and falls back to, a single default enemy in slot 0
 * that the count does not include, so the next AddEnemy fills that slot instead of growing the
 * array. LevelDataInfo2 mirrors LevelDataInfo's fields without ScenePath and with LevelFlock2
 * flocks, and has no methods of its own.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

[Serializable]
public class LevelNpc2
{
    [StaticCaption("角色ID")]
    public int RoleID;
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;

    [StaticCaption("所属波")]
    public int batchBelongIdx;

    [Omit]
    public int patrolPointCount;

    [StaticCaption("巡逻点")]
    public Vector3[] patrolPoints;

}

[Serializable]
public class LevelEnemy2
{
    [StaticCaption("角色ID")]
    public int RoleID;
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;

    [StaticCaption("出生方式")]
    public EnemyBirthType BirthType;

    [Omit]
    public int patrolPointCount;
    [StaticCaption("巡逻点")][FixedArray]
    [XmlElement]
    public Vector3[] patrolPoints;
    [StaticCaption("巡逻半径")]
    public float patrolRadius = 1.0f;

    /// <summary>
    /// A copy whose normalAttr and patrolPoints are its own, so editing it leaves the source as it
    /// was.
    /// </summary>
    public LevelEnemy2 Clone()
    {
        LevelEnemy2 newEnemy = new LevelEnemy2();

        newEnemy.RoleID = RoleID;
        newEnemy.BirthType = BirthType;
        // A null normalAttr stays null instead of producing an empty NormalAttr.
        newEnemy.normalAttr = normalAttr == null ? null : new NormalAttr { Position = normalAttr.Position, Rotate = normalAttr.Rotate, Scale = normalAttr.Scale };
        newEnemy.patrolPointCount = patrolPointCount;
        // Array Clone is shallow, which is enough here because Vector3 is a struct, so the copied
        // elements are values.
        newEnemy.patrolPoints = patrolPoints == null ? null : (Vector3[])patrolPoints.Clone();
        newEnemy.patrolRadius = patrolRadius;
        
        return newEnemy;
    }
}

[Serializable]
public class LevelTrigger2
{
    [StaticCaption("怪群分组ID")]
    public int groupNo;
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;

    [StaticCaption("出生方式")]
    public TriggerBirth Birth;

    [StaticCaption("出生参数")]
    public float birthParam;

    [StaticCaption("激活组波")]
    public int enemyIndex;

    [StaticCaption("触发类型")]
    public TriggerType Trig;
}

[Serializable]
public class LevelFlock2
{
    /// <summary>
    /// Counts only real enemies. The constructor's placeholder in Enemy[0] is not included, so a
    /// new flock has EnemyCount 0 with Enemy.Length 1.
    /// </summary>
    [Omit]
    [CacheSize(1)]
    public int EnemyCount;
    
    [FixedArray]
    [XmlElement]
    [StaticCaption("怪物")]
    [CacheArray(1)]
    public LevelEnemy2[] Enemy;
    [StaticCaption("是否警戒共享AI")]
    [XmlElement]
    public bool  isShareWarn  = false;

    /// <summary>
    /// Each flock gets its own trigger instance, so Trigger is non-null unless it is replaced.
    /// </summary>
    [StaticCaption("触发器")]
    public LevelTrigger2 Trigger = new LevelTrigger2();

    /// <summary>
    /// Seeds a default enemy into slot 0 without advancing EnemyCount.
    /// </summary>
    public  LevelFlock2()
    {
        Enemy = new LevelEnemy2[1];
        Enemy[0] = new LevelEnemy2();
    }

#region 怪物分组操作函数
    /// <summary>
    /// Stores the array itself. A null or empty input resets to the one-placeholder state, so
    /// SetEnemy never leaves Enemy null. A two-element input sets EnemyCount to 2, and the next
    /// AddEnemy grows the array to 3.
    /// </summary>
    public void SetEnemy(LevelEnemy2[] enemyIn)
    {
        Enemy = enemyIn;
        if (enemyIn != null && enemyIn.Length > 0)
        {
            EnemyCount = enemyIn.Length;
        }
        else
        {
            EnemyCount = 0;
            Enemy = new LevelEnemy2[1];
            Enemy[0] = new LevelEnemy2();
        }
    }

    /// <summary>
    /// Returns the caller's enemy. On a fresh flock (length 1, count 0) it overwrites the
    /// placeholder at index 0 rather than adding a second slot.
    /// </summary>
    public LevelEnemy2 AddEnemy(LevelEnemy2 enemy)
    {
        LevelDataCommFunc.Add<LevelEnemy2>(ref enemy, ref Enemy, ref EnemyCount);
        return enemy;
    }

    /// <summary>
    /// Removing the last remaining enemy leaves a zero-length Enemy array, not the placeholder
    /// state. A later AddEnemy then grows it to length 1.
    /// </summary>
    public void DeleteEnemy(int index)
    {
        LevelDataCommFunc.Remove<LevelEnemy2>(index, ref Enemy, ref EnemyCount);
    }
#endregion
}

[Serializable]
public class LevelDataInfo2
{
    [StaticCaption("关卡ID")]
    public int LevelID;
    [StaticCaption("场景名")]
    public string SceneName;
    [Omit]
    public int birthCount;
    [StaticCaption("出生点")]
    public NormalAttr[] birth;
    [Omit]
    public int LevelFlockCount;
    /// <summary>
    /// Flock here holds LevelFlock2, so its monsters are LevelEnemy2, while SceneEnemys below still
    /// uses LevelEnemy.
    /// </summary>
    [FixedArray]
    [XmlElement]
    [StaticCaption("关卡怪群")]
    public LevelFlock2[] Flock;

    [Omit]
    public int SceneEnemyCount;

    [FixedArray]
    [XmlElement]
    [StaticCaption("场景怪")]
    public LevelEnemy[] SceneEnemys;

    /// <summary>
    /// 阻挡点
    /// </summary>
    /// 
    [Omit]
    public int SceneBlocksCount;
    [XmlElement]
    [FixedArray]
    [StaticCaption("阻挡点")]
    public LevelSceneBlock[] SceneBlocks;

    /// <summary>
    /// 跳转点
    /// </summary>
    /// 
    [Omit]
    public int SceneSwitchsCount;
    [XmlElement]
    [StaticCaption("跳转点")]
    [FixedArray]
    public LevelSceneSwitch[] SceneSwitchs;


    [Omit]
    public int NpcCount;
    [XmlElement]
    [FixedArray]
    [StaticCaption("Npc")]
    public LevelNpc[] LevelNpcs;

    
    [Omit]
    public int sparePointCount;
    [XmlElement]
    [StaticCaption("备用点")]
    [FixedArray]
    public NormalAttr[] sparePoints;

    [Omit]
    public int safeAreasCount;
    [XmlElement]
    [StaticCaption("安全区")]
    [FixedArray]
    public LevelSafeArea[] safeAreas;
    
    [Omit]
    public int FeildFlockCount;
    [StaticCaption("野外怪群")]
    [FixedArray]
    [XmlElement]
    public FeildFlock[] feildFlock;

    [Omit]
    public int RandomBoxCount;
    [XmlElement]
    [StaticCaption("随机宝箱")]
    [FixedArray]
    public NormalAttr[] randomBoxs;

}
