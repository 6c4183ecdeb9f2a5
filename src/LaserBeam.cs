using UnityEngine;

/// <summary>The visible beam of a laser, drawn up to MaxBeamLength.</summary>
public class LaserBeam : MonoBehaviour
{
    public float MaxBeamLength;
}
