// Stand-in for the battle camera rig: the main camera and where it is.
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public static GameCamera Instance;

    public Camera MainCamera { get { return GetComponent<Camera>(); } }
    public Vector3 CameraPosition { get { return transform.position; } }

    public float DefaultFOV = 60;

    // Sets the main camera's field of view (at once; speed is how fast the rig would zoom).
    public void SetFov(float fov, float speed = 0)
    {
        MainCamera.fieldOfView = fov;
    }

    void Awake()
    {
        Instance = this;
    }
}
