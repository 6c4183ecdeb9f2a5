/// <summary>The physics layers of the scene's objects.</summary>
public static class ObjectLayer
{
    public const int Default = 0, HitZone = 8, PhysicsMetal = 9, PhysicsWater = 10;
}

/// <summary>Raycast masks: what blocks sight, and what a projectile hits.</summary>
public static class ObjectLayerMask
{
    public const int CheckLostMask = 1 << ObjectLayer.Default | 1 << ObjectLayer.PhysicsMetal | 1 << ObjectLayer.PhysicsWater;
    public const int ProjectileMask = CheckLostMask | 1 << ObjectLayer.HitZone;
}
