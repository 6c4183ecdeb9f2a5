/*
 * Shapes of the objects a level file places, read by XmlSerializer; most carry a NormalAttr
 * transform. LevelSys.StartLevel creates each enemy of the first flock from its RoleID at its
 * position, and turns each scene switch into a BaseSwitch registered under its switchID.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The transform of one object placed in a level.
/// </summary>
[Serializable]
public class NormalAttr {
    public Vector3 Position;
    public Vector3 Rotate;
    /// <summary>
    /// The serializer builds the object before filling it, so a file without Scale keeps (1,1,1)
    /// instead of a zero scale.
    /// </summary>
    public Vector3 Scale = Vector3.one;
}

public enum EnemyBirthType {
    [StaticCaption("直接出生")]
    Normal = 0,
    [StaticCaption("触发出生")]
    Trigger = 1,
}

public enum TriggerBirth {
    [StaticCaption("立即")]
    Immediately = 0,
    [StaticCaption("延时")]
    Delay = 1,
}

public enum TriggerType {
    [StaticCaption("进入")]
    Enter = 0,
    [StaticCaption("击杀")]
    Kill = 1,
}

[Serializable]
public class LevelEnemy {
    [StaticCaption("角色ID")]
    public int RoleID;
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;
    [StaticCaption("出生方式")]
    public EnemyBirthType BirthType;
    [Omit]
    public int patrolPointCount;
    /// <summary>
    /// XmlElement makes each point a repeated element directly inside the enemy, with no wrapping
    /// array element.
    /// </summary>
    [StaticCaption("巡逻点")][FixedArray]
    [XmlElement]
    public Vector3[] patrolPoints;
}

[Serializable]
public class LevelFlock {
    [Omit]
    public int EnemyCount;
    [StaticCaption("怪物")][FixedArray]
    [XmlElement]
    public LevelEnemy[] Enemy;
}

// A flock in the field holds its enemies as a level flock does.
[Serializable]
public class FeildFlock : LevelFlock {
}

[Serializable]
public class LevelSceneBlock {
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;
}

[Serializable]
public class LevelSceneSwitch {
    /// <summary>
    /// Switches are registered by this id, so two switches with the same id leave only the later
    /// one findable.
    /// </summary>
    [StaticCaption("跳转点ID")]
    public int switchID;
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;
}

[Serializable]
public class LevelNpc {
    [StaticCaption("角色ID")]
    public int RoleID;
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;
    [Omit]
    public int patrolPointCount;
    [StaticCaption("巡逻点")][FixedArray]
    [XmlElement]
    public Vector3[] patrolPoints;
}

[Serializable]
public class LevelSafeArea {
    [StaticCaption("变换属性")]
    public NormalAttr normalAttr;
}
