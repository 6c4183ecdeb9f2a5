// Stand-in for NGUI's UICamera: the orthographic UI camera and the touch being handled, which the
// host sets in currentTouch before it sends OnPress/OnClick to the touched object.
using UnityEngine;

public class UICamera : MonoBehaviour {
    public class MouseOrTouch {
        public Vector2 pos;
        public GameObject dragged;
    }

    public static MouseOrTouch currentTouch;
    public static Camera mainCamera;
    public static Camera currentCamera;
    private Camera m_camera;

    void Awake() {
        m_camera = GetComponent<Camera>();
        m_camera.orthographic = true;
        mainCamera = currentCamera = m_camera;
    }

    void OnDestroy() {
        if (mainCamera == m_camera) mainCamera = null;
        if (currentCamera == m_camera) currentCamera = null;
    }
}
