/*
 * Sorts raycast hits by distance, nearest first, for List.Sort or Array.Sort.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Orders raycast hits nearest first.</summary>
public class CompareRaycastHit : IComparer<RaycastHit>
{
    public int Compare(RaycastHit x, RaycastHit y)
    {
        return x.distance.CompareTo(y.distance);
    }
}
