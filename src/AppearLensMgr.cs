// Stand-in for the enemy close-up camera: ShowLens ends the close-up at once (toFinishCall); FinishLens has
// nothing to let go. The lens state of each enemy id is kept (0 = not shown yet).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppearLensMgr
{
    public static readonly AppearLensMgr Instance = new AppearLensMgr();
    public static event Action toFinishCall;
    private readonly Dictionary<int, int> m_lensStates = new Dictionary<int, int>();

    public int GetEeneyLensState(int enemyId)
    {
        int state;
        return m_lensStates.TryGetValue(enemyId, out state) ? state : 0;
    }

    public void SetEeneyLensState(int enemyId, int state)
    {
        m_lensStates[enemyId] = state;
    }

    public void ShowLens(GameObject target, EnemyCloseup closeup)
    {
        if (toFinishCall != null)
            toFinishCall();
    }

    public void FinishLens()
    {
    }
}
