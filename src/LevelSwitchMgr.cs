// Stand-in for the level's switch points: each BaseSwitch registers by its id while it lives and
// holds whether it is finished.
using System.Collections.Generic;
using UnityEngine;

public class LevelSwitchMgr
{
    public static readonly LevelSwitchMgr Instance = new LevelSwitchMgr();
    private readonly Dictionary<int, BaseSwitch> m_switches = new Dictionary<int, BaseSwitch>();

    public BaseSwitch GetLevelSwitchByID(int id)
    {
        BaseSwitch levelSwitch;
        return m_switches.TryGetValue(id, out levelSwitch) ? levelSwitch : null;
    }

    public void Add(BaseSwitch levelSwitch)
    {
        m_switches[levelSwitch.switchID] = levelSwitch;
    }

    public void Remove(BaseSwitch levelSwitch)
    {
        m_switches.Remove(levelSwitch.switchID);
    }
}

public class BaseSwitch : MonoBehaviour
{
    public int switchID;
    public bool finished;

    public bool IsFinish()
    {
        return finished;
    }

    void Awake()
    {
        LevelSwitchMgr.Instance.Add(this);
    }

    void OnDestroy()
    {
        LevelSwitchMgr.Instance.Remove(this);
    }
}
