using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The transport's route line: InitPath places the two stop markers along the line at their share of
/// the route's length; RefreshUI places the car marker at the transport's share of the way.
/// </summary>
public class UIPrompt : MonoBehaviour
{
    public UIWidget line;
    public Transform stop1;
    public Transform stop2;
    public Transform car;
    private IList<Vector3> m_points;
    private float[] m_along;

    public void InitPath(IList<Vector3> points, int firstStop, int secondStop)
    {
        m_points = points;
        m_along = new float[points.Count];
        for (int i = 1; i < points.Count; i++)
            m_along[i] = m_along[i - 1] + Vector3.Distance(points[i - 1], points[i]);
        stop1.localPosition = OnLine(m_along[firstStop]);
        stop2.localPosition = OnLine(m_along[secondStop]);
    }

    // The transport counts as on the route's segment nearest to it.
    public void RefreshUI(AgentOther agent)
    {
        float best = float.MaxValue, along = 0;
        for (int i = 1; i < m_points.Count; i++)
        {
            Vector3 a = m_points[i - 1], seg = m_points[i] - a;
            float t = Mathf.Clamp01(Vector3.Dot(agent.Position - a, seg) / seg.sqrMagnitude);
            float dist = Vector3.Distance(agent.Position, a + seg * t);
            if (dist < best)
            {
                best = dist;
                along = m_along[i - 1] + seg.magnitude * t;
            }
        }
        car.localPosition = OnLine(along);
    }

    private Vector3 OnLine(float along)
    {
        return new Vector3((along / m_along[m_along.Length - 1] - 0.5f) * line.width, 0, 0);
    }
}
