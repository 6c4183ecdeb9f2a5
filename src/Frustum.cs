using UnityEngine;

/// <summary>A camera's view volume, cut at a given distance, for quick visibility tests.</summary>
public class Frustum
{
    public enum Location { INSIDE, OUTSIDE, INTERSECT }

    Plane[] planes;

    public void SetupCamera(Camera camera, float farDistance)
    {
        Transform t = camera.transform;
        planes = GeometryUtility.CalculateFrustumPlanes(camera);
        planes[5] = new Plane(-t.forward, t.position + t.forward * farDistance);
    }

    // OUTSIDE when both ends lie behind one plane, INSIDE when both lie within every plane.
    public Location LineInFrustumFast(Vector3 from, Vector3 to)
    {
        Location result = Location.INSIDE;
        foreach (Plane p in planes)
        {
            float a = p.GetDistanceToPoint(from), b = p.GetDistanceToPoint(to);
            if (a < 0 && b < 0) return Location.OUTSIDE;
            if (a < 0 || b < 0) result = Location.INTERSECT;
        }
        return result;
    }
}
