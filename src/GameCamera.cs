// Stand-in for the battle camera rig: the main camera and where it is.
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public static GameCamera Instance;

    public Camera MainCamera { get { return GetComponent<Camera>(); } }
    public Vector3 CameraPosition { get { return transform.position; } }

    void Awake()
    {
        Instance = this;
    }
}
