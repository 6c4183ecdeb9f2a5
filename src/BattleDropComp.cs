// Stand-in for the battlefield drop rules: the position of the supply package on the ground (zero: none).
using UnityEngine;

public class BattleDropComp : ModeCompBase
{
    public Vector3 SupplyPackagePos;

    public override void Initialize()
    {
        m_type = ModeComponentType.COMP_BATTLEFIELD_DROP;
    }

    public Vector3 GetSupplyPackagePos() { return SupplyPackagePos; }

    // When the next air drop lands; GetParadropTime gives the whole seconds left.
    public float ParadropAt;

    public int GetParadropTime() { return System.Math.Max(0, (int)(ParadropAt - Time.time)); }
}
