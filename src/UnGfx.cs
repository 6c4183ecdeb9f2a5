using UnityEngine;

/// <summary>Shared graphics and physics helpers.</summary>
public class UnGfx
{
    // The shared result buffer of non-allocating raycasts.
    public static RaycastHit[] rayHits = new RaycastHit[32];
}
