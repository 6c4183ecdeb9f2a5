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
}
