using System;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class UnGfx {
    // The shared result buffer of non-allocating raycasts.
    public static RaycastHit[] rayHits = new RaycastHit[32];

    // A server timestamp (seconds since 1970, UTC) as local time.
    public static DateTime ConvertIntDateTime(double timeStamp) {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp).ToLocalTime();
    }

    // The object and everything under it go to the layer.
    public static void SetLayerRecursively(Transform root, int layer) {
        root.gameObject.layer = layer;
        for (int i = 0; i < root.childCount; i++) {
            SetLayerRecursively(root.GetChild(i), layer);
        }
    }

    public static void Attach(Transform parent, Transform child, bool worldPositionStays) {
        child.SetParent(parent, worldPositionStays);
    }
}
