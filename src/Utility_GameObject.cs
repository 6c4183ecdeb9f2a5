using UnityEngine;

/// <summary>Helpers for placing game objects.</summary>
public static class Utility_GameObject {
    // Puts the object at the position, with the rotation as Euler angles and the scale.
    public static void SetObjectPosion(GameObject go, Vector3 pos, Vector3 rotate, Vector3 scale) {
        go.transform.position = pos;
        go.transform.eulerAngles = rotate;
        go.transform.localScale = scale;
    }
}
