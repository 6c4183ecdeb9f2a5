using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The transport's route line: InitPath places the two stop markers along the line at their share of
/// the route's length.
/// </summary>
public class UIPrompt : MonoBehaviour
{
    public UIWidget line;
    public Transform stop1;
    public Transform stop2;

    public void InitPath(IList<Vector3> points, int firstStop, int secondStop)
    {
        var along = new float[points.Count];
        for (int i = 1; i < points.Count; i++)
            along[i] = along[i - 1] + Vector3.Distance(points[i - 1], points[i]);
        float length = along[points.Count - 1];
        stop1.localPosition = new Vector3((along[firstStop] / length - 0.5f) * line.width, 0, 0);
        stop2.localPosition = new Vector3((along[secondStop] / length - 0.5f) * line.width, 0, 0);
    }
}
