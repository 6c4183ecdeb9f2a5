// Stand-in for Unity's UnityEngine: Camera (a plain perspective or orthographic projection from its
// transform over the whole screen) and Screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1280, height = 720;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = .3f, farClipPlane = 1000, orthographicSize = 5;
        public bool orthographic;
        [SerializeField] float fixedAspect;

        public float aspect { get => fixedAspect > 0 ? fixedAspect : (float)pixelWidth / pixelHeight; set => fixedAspect = value; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var g in EngineHost.All())
                    if (g.tag == "MainCamera")
                        foreach (var c in g.comps)
                            if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => Project(position, pixelWidth, pixelHeight);
        public Vector3 WorldToViewportPoint(Vector3 position) => Project(position, 1, 1);
        public Vector3 ScreenToWorldPoint(Vector3 position) => Unproject(position, pixelWidth, pixelHeight);
        public Vector3 ViewportToWorldPoint(Vector3 position) => Unproject(position, 1, 1);

        // Half the view's width and height at distance z in front of the camera.
        Vector2 Half(float z)
        {
            float v = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector2(v * aspect, v);
        }
        Vector3 Project(Vector3 p, float w, float h)
        {
            var c = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var e = Half(c.z);
            return new Vector3((c.x / e.x + 1) / 2 * w, (c.y / e.y + 1) / 2 * h, c.z);
        }
        Vector3 Unproject(Vector3 s, float w, float h)
        {
            var e = Half(s.z);
            return transform.position + transform.rotation * new Vector3((s.x / w * 2 - 1) * e.x, (s.y / h * 2 - 1) * e.y, s.z);
        }
    }
}
