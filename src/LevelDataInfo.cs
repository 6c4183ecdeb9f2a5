/*
 * Holds one level's editable placement data: spawn points, level and field monster flocks, scene
 * monsters, blocks, switch points, NPCs, spare points, safe areas and random boxes. Each is an
 * array with a separate count field beside it. Each Set method stores a caller's array and resets
 * its count to the array length. Each Add method appends through LevelDataCommFunc.Add, which
 * grows the array and advances the same count. The count can trail the array length when an array
 * carries an unused slot, so GetFlock and GetFeildFlock bound their lookups by the count rather
 * than by Length.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[System.Serializable]
public class LevelDataInfo
{
    [StaticCaption("关卡ID")]
    public int LevelID;
    [StaticCaption("场景名")]
    public string SceneName;
    [StaticCaption("场景路径")]
	public string ScenePath;
    /// <summary>
    /// Kept equal to the number of used slots in birth by SetBirth and AddBirth; it is the count
    /// passed by ref to LevelDataCommFunc.Add.
    /// </summary>
    [Omit]
    public int birthCount;
    /// <summary>
    /// XmlElement makes XmlSerializer write each array item as its own repeated element rather than
    /// inside a wrapper element.
    /// </summary>
    [XmlElement]
    [StaticCaption("出生点")][FixedArray]
    public NormalAttr[] birth;
    	
	[Omit]
    public int LevelFlockCount;
    [StaticCaption("关卡怪群")][FixedArray]
    [XmlElement]
    public LevelFlock[] Flock;

    [Omit]
    public int SceneEnemyCount;

    [StaticCaption("场景怪")]
    [XmlElement][FixedArray]
    public LevelEnemy[] SceneEnemys;

    /// <summary>
    /// 阻挡点
    /// </summary>
    /// 
    [Omit]
    public int SceneBlocksCount;
    [XmlElement]
    [StaticCaption("阻挡点")][FixedArray]
    public LevelSceneBlock[] SceneBlocks;

    /// <summary>
    /// 跳转点
    /// </summary>
    /// 
    [Omit]
    public int SceneSwitchsCount;
    [StaticCaption("跳转点")][FixedArray]
    [XmlElement]
    public LevelSceneSwitch[] SceneSwitchs;


    [Omit]
    public int NpcCount;
    [FixedArray]
    [StaticCaption("Npc")]
    [XmlElement]
    public LevelNpc[] LevelNpcs;

    
    [Omit]
    public int sparePointCount;
    [FixedArray]
    [StaticCaption("备用点")]
    [XmlElement]
    public NormalAttr[] sparePoints;

    [Omit]
    public int safeAreasCount;
    [StaticCaption("安全区")][FixedArray]
    [XmlElement]
    public LevelSafeArea[] safeAreas;
    
    [Omit]
    public int FeildFlockCount;
    [StaticCaption("野外怪群")][FixedArray]
    [XmlElement]
    public FeildFlock[] feildFlock;

    [Omit]
    public int RandomBoxCount;
    [XmlElement]
    [StaticCaption("随机宝箱")][FixedArray]
    public NormalAttr[] randomBoxs;

    #region 出生点操作函数

    /// <summary>
    /// Stores the reference itself, not a copy, so later edits through either reference are shared.
    /// A null list leaves birthCount at 0, and the next AddBirth then starts a fresh one-element
    /// array.
    /// </summary>
    public void SetBirth(NormalAttr[] newList)
    {
        birth = newList;
        if (birth != null)
        {
            birthCount = birth.GetLength(0);
        }
        else
        {
            birthCount = 0;
        }
    }

    /// <summary>
    /// Creates a default point, appends it and returns the same instance so the caller can fill it
    /// in place. With birth of length 2 and birthCount 2, Add allocates a length-3 array, copies
    /// both entries and puts the new point at index 2.
    /// </summary>
    public NormalAttr AddBirth()
    {
        NormalAttr res = new NormalAttr();
        LevelDataCommFunc.Add<NormalAttr>(ref res, ref birth, ref birthCount);
        return res;
    }
    #endregion

        #region 场景怪操作函数
    /// <summary>
    /// Same pattern as SetBirth, applied to SceneEnemys and SceneEnemyCount.
    /// </summary>
    public void SetSceneEnemy(LevelEnemy[] newList)
    {
        SceneEnemys = newList;
        if (SceneEnemys != null)
        {
            SceneEnemyCount = SceneEnemys.GetLength(0);
        }
        else
        {
            SceneEnemyCount = 0;
        }
    }

    public LevelEnemy AddSceneEnemy()
    {
        LevelEnemy newEnemy = new LevelEnemy();
        LevelDataCommFunc.Add<LevelEnemy>(ref newEnemy, ref SceneEnemys, ref SceneEnemyCount);
        return newEnemy;
    }
    #endregion

		#region 随机宝箱操作函数

    public void SetRandomBox(NormalAttr[] newList)
    {
        randomBoxs = newList;
        if (randomBoxs != null)
        {
            RandomBoxCount = randomBoxs.GetLength(0);
        }
        else
        {
            RandomBoxCount = 0;
        }
    }
    /// <summary>
    /// Appends to randomBoxs and RandomBoxCount, the same pair SetRandomBox manages.
    /// </summary>
    public NormalAttr AddCommPoint()
    {
        NormalAttr res = new NormalAttr();
        LevelDataCommFunc.Add<NormalAttr>(ref res, ref randomBoxs, ref RandomBoxCount);
        return res;
    }

    #endregion


    #region 阻挡操作函数
    public void SetSceneBlocks(LevelSceneBlock[] newList)
    {
        SceneBlocks = newList;
        if (SceneBlocks != null)
        {
            SceneBlocksCount = SceneBlocks.GetLength(0);
        }
        else
        {
            SceneBlocksCount = 0;
        }       
    }

    public LevelSceneBlock AddSceneBlock()
    {
        LevelSceneBlock newSceneBlock = new LevelSceneBlock();
        LevelDataCommFunc.Add<LevelSceneBlock>(ref newSceneBlock, ref SceneBlocks, ref SceneBlocksCount);
        return newSceneBlock;
    }

    #endregion

    #region 跳转点操作函数
    public void SetSceneSwitchs(LevelSceneSwitch[] newList)
    {
        SceneSwitchs = newList;
        if (SceneSwitchs != null)
        {
            SceneSwitchsCount = SceneSwitchs.GetLength(0);
        }
        else
        {
            SceneSwitchsCount = 0;
        }
    }

    public LevelSceneSwitch AddSceneSwitch()
    {
        LevelSceneSwitch newSceneSwitch = new LevelSceneSwitch();
        LevelDataCommFunc.Add<LevelSceneSwitch>(ref newSceneSwitch, ref SceneSwitchs, ref SceneSwitchsCount);
        return newSceneSwitch;
    }
    #endregion

    #region 安全区操作函数
    public void SetSafeAreas(LevelSafeArea[] newList)
    {
        safeAreas = newList;
        if (safeAreas != null)
        {
            safeAreasCount = safeAreas.GetLength(0);
        }
        else
        {
            safeAreasCount = 0;
        }
    }

    public LevelSafeArea AddSafeArea()
    {
        LevelSafeArea newSafeArea = new LevelSafeArea();
        LevelDataCommFunc.Add<LevelSafeArea>(ref newSafeArea, ref safeAreas, ref safeAreasCount);
        return newSafeArea;
    }
    #endregion


		#region 备用点操作函数
    public void SetSparePoints(NormalAttr[] newList)
    {
        sparePoints = newList;
        if (sparePoints != null)
        {
            sparePointCount = sparePoints.GetLength(0);
        }
        else
        {
            sparePointCount = 0;
        }
    }
    public NormalAttr AddSparePoint()
    {
        NormalAttr res = new NormalAttr();
        LevelDataCommFunc.Add<NormalAttr>(ref res, ref sparePoints, ref sparePointCount);
        return res;
    }
    #endregion

    #region 关卡怪群
    public void SetFlock(LevelFlock[] newList)
    {
        Flock = newList;
        if (Flock != null)
        {
            LevelFlockCount = Flock.GetLength(0);
        }
        else
        {
            LevelFlockCount = 0;
        }
    }
    /// <summary>
    /// Unlike the other Add methods, appends the caller's flock instead of a new one and returns
    /// that same reference.
    /// </summary>
    public LevelFlock AddFlock(LevelFlock flock)
    {
        LevelDataCommFunc.Add<LevelFlock>(ref flock, ref Flock, ref LevelFlockCount);
        return flock;
    }

    /// <summary>
    /// Checks against LevelFlockCount, not Flock.Length, so a spare slot beyond the count is
    /// reported as null, just like a negative or too-large index.
    /// </summary>
    public LevelFlock GetFlock(int Index)
    {
        if (Index < LevelFlockCount && Index >= 0)
        {
            return Flock[Index];
        }

        return null;
    }

    /// <summary>
    /// Indexes straight into Flock and then into that flock's Enemy array with no range or null
    /// check, so callers must pass a FlockIndex that refers to an existing monster. For example,
    /// (1, 0) returns the first monster of the second flock.
    /// </summary>
    public LevelEnemy GetMosnter(FlockIndex index)
    {
        return Flock[index._flockId].Enemy[index._index];
    }

    /// <summary>
    /// Linear search that returns the first switch whose switchID matches, or null when none does.
    /// SceneSwitchs must be non-null, since foreach over a null array throws.
    /// </summary>
    public LevelSceneSwitch GetSceneSwitch(int id)
    {
        foreach(LevelSceneSwitch s in SceneSwitchs)
        {
            if(s.switchID == id)
            {
                return s;
            }
        }

        return null;
    }
#endregion

#region 野外怪群
    public void SetFeildFlock(FeildFlock[] newList)
    {
        feildFlock = newList;
        if (feildFlock != null)
        {
            FeildFlockCount = feildFlock.GetLength(0);
        }
        else
        {
            FeildFlockCount = 0;
        }
    }
    /// <summary>
    /// Appends the caller's FeildFlock itself, as AddFlock does for level flocks.
    /// </summary>
    public FeildFlock AddFeildFlock(FeildFlock flock)
    {
        LevelDataCommFunc.Add<FeildFlock>(ref flock, ref feildFlock, ref FeildFlockCount);
        return flock;
    }

    /// <summary>
    /// Same count-bounded lookup as GetFlock, applied to feildFlock.
    /// </summary>
    public FeildFlock GetFeildFlock(int Index)
    {
        if (Index < FeildFlockCount && Index >= 0)
        {
            return feildFlock[Index];
        }

        return null;
    }

    /// <summary>
    /// Field counterpart of GetMosnter, with the same unchecked indexing.
    /// </summary>
    public LevelEnemy GetFeildMosnter(FlockIndex index)
    {
        return feildFlock[index._flockId].Enemy[index._index];
    }
    #endregion

#region npc
    public void SetNpc(LevelNpc[] newList)
    {
        LevelNpcs = newList;
        if(LevelNpcs!=null)
        {
            NpcCount = LevelNpcs.GetLength(0);
        }
        else
        {
            NpcCount = 0;
        }
    }
    public LevelNpc AddNpc()
    {
        LevelNpc newLevelNpc = new LevelNpc();
        LevelDataCommFunc.Add<LevelNpc>(ref newLevelNpc, ref LevelNpcs, ref NpcCount);
        return newLevelNpc;
    }
#endregion
}

/// <summary>
/// Shared helpers that treat a T[] plus an external count as a growable list. Callers pass both by
/// ref so the new array and count are written back to their own fields.
/// </summary>
public class LevelDataCommFunc
{
    /// <summary>
    /// Three cases decide where value lands. A null array becomes a new one-element array, with
    /// count set to 1 whatever it held. A full array (length not above count) is reallocated one
    /// slot larger with the old items copied. Otherwise the first unused slot is taken. Returns the
    /// index written. Example: length 1 and count 0 take the third case, so count becomes 1 and
    /// value goes to index 0.
    /// </summary>
    static public int Add<T>(ref T value, ref T[] content, ref int count)
    {
        if (content == null)
        {
            content = new T[1];
            count = 1;
        }
        else if (content.GetLength(0) <= count)
        {
            // Growth is exactly one element per call, so n appends to a full array cost n
            // reallocations and copies.
            T[] OldContent = content;
            ++count;
            content = new T[count];
            for (int i = 0;i < count - 1; ++i)
            {
                content[i] = OldContent[i];
            }
        }
        else
        {
            ++count;
        }

        // Every branch has already advanced count, so count - 1 is the slot for value.
        content[count - 1] = value;

        return count - 1;

    }
    /// <summary>
    /// Rebuilds the array at exactly count - 1 elements and shifts the items after index down by
    /// one, so any spare capacity is dropped. Example: [a, b, c] with count 3 and index 1 gives [a,
    /// c] with count 2. An index at or past count only logs an error and leaves the array and count
    /// unchanged.
    /// </summary>
    static public void Remove<T>(int index,  ref T[] content, ref int count)
    {
        if (index < count)
        {
            T[] NewContent = new T[count - 1];
            --count;
            for (int i = 0; i < index; ++i)
            {
                NewContent[i] = content[i];
            }

            for (int i = index; i < count; ++i)
            {
                NewContent[i] = content[i+1];
            }

            content = NewContent;
        }
        else
        {
            LuaInterface.Debugger.LogError("error index");
        }
    }
}
