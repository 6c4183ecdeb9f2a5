using System.Collections.Generic;
using UnityEngine;

public enum UIEfxType
{
    Blood,
    Flash,
}

/// <summary>
/// Full-screen effects: ShowEfx shows the child named after the type for the given seconds; showing
/// it again before then restarts the time.
/// </summary>
public class UIFullScreenEfx : MonoBehaviour
{
    private readonly Dictionary<GameObject, float> m_endTimes = new Dictionary<GameObject, float>();

    public void ShowEfx(UIEfxType type, float time)
    {
        var efx = transform.Find(type.ToString()).gameObject;
        efx.SetActive(true);
        m_endTimes[efx] = Time.time + time;
    }

    void Update()
    {
        foreach (var efx in new List<GameObject>(m_endTimes.Keys))
        {
            if (m_endTimes[efx] <= Time.time)
            {
                efx.SetActive(false);
                m_endTimes.Remove(efx);
            }
        }
    }
}
