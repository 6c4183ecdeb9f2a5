// Stand-in for the level's play mode: holds its mode components by type.
using System.Collections.Generic;

public enum ModeComponentType { COMP_BATTLEFIELD_DROP, COMP_ESCAPE, COMP_ESCAPE_ENEMY, COMP_VICTORY, COMP_ENEMYMGR }

/// <summary>One part of a play mode's rules; Initialize sets its type.</summary>
public class ModeCompBase
{
    protected internal ModeComponentType m_type;

    public virtual void Initialize()
    {
    }

    public virtual void Uninitialize()
    {
    }

    public virtual void Update()
    {
    }
}

public class PlayMode
{
    readonly Dictionary<ModeComponentType, ModeCompBase> comps = new Dictionary<ModeComponentType, ModeCompBase>();

    public void AddComponent(ModeCompBase comp)
    {
        comp.Initialize();
        comps[comp.m_type] = comp;
    }

    public T GetComponent<T>(ModeComponentType type) where T : ModeCompBase
    {
        ModeCompBase comp;
        comps.TryGetValue(type, out comp);
        return comp as T;
    }

    public void Update()
    {
        foreach (ModeCompBase comp in comps.Values) comp.Update();
    }

    public ModeCompBase GetComponent(ModeComponentType type)
    {
        return GetComponent<ModeCompBase>(type);
    }
}
