// Stand-in for Unity's UnityEngine: box colliders and Physics.RaycastNonAlloc against them, Ray, RaycastHit,
// Bounds, Plane and GeometryUtility (camera frustum tests).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - .5f, (i >> 1 & 1) - .5f, (i >> 2) - .5f))));
                return b;
            }
        }

        // Slab test in the box's own space (so any rotation and scale count); a ray that starts
        // inside the box does not hit it, as in Unity.
        internal bool Hit(Vector3 o, Vector3 d, float max, out RaycastHit hit)
        {
            hit = default;
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo, min = center - size * .5f, top = center + size * .5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-9f)
                {
                    if (lo[i] < min[i] || lo[i] > top[i]) return false;
                    continue;
                }
                float a = (min[i] - lo[i]) / ld[i], b = (top[i] - lo[i]) / ld[i];
                if (a > b) (a, b) = (b, a);
                if (a > near) { near = a; axis = i; }
                far = Math.Min(far, b);
            }
            if (near > far || near < 0 || near > max) return false;
            var n = Vector3.zero;
            n[axis] = ld[axis] > 0 ? -1 : 1;
            hit = new RaycastHit { point = o + d * near, distance = near, normal = (transform.rotation * n).normalized, collider = this };
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);

        // Hits of the enabled box colliders of active objects on the mask's layers, nearest first.
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            // Only BoxCollider components are tested, so a collider of any other subclass is never
            // hit, unlike Unity, whose raycasts test every collider type.
            foreach (var g in EngineHost.All())
                if ((layerMask & 1 << g.layer) != 0)
                    foreach (var c in g.comps)
                        if (c is BoxCollider box && box.enabled && !(box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                            && box.Hit(origin, direction.normalized, maxDistance, out var h))
                            hits.Add(h);
            // Sorting nearest first is particular to this stub. Unity's RaycastNonAlloc returns
            // its hits in no set order, so code that relies on results[0] being the closest hit
            // can behave differently in Unity.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * .5f; }
        public Vector3 size { get => extents * 2; set => extents = value * .5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }
        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
            center = (lo + hi) * .5f;
            extents = (hi - lo) * .5f;
        }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            float v = camera.orthographic ? camera.orthographicSize : Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2), h = v * camera.aspect;
            Plane Side(Vector3 n, float k) => camera.orthographic ? new Plane(n, p - n * k) : new Plane(n + f * k, p);
            return new[] { Side(r, h), Side(-r, h), Side(u, v), Side(-u, v), new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane) };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var pl in planes)
            {
                Vector3 n = pl.normal, e = bounds.extents;
                if (pl.GetDistanceToPoint(bounds.center) + Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z < 0) return false;
            }
            return true;
        }
    }
}
