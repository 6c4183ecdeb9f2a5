// Stand-in for the combat effects: records the points where hit effects were played.
using System.Collections.Generic;
using UnityEngine;

public class CombatEffectsManager : MonoBehaviour
{
    public static CombatEffectsManager Instance;
    public readonly List<Vector3> Played = new List<Vector3>();

    void Awake()
    {
        Instance = this;
    }

    public void PlayHitEffect(GameObject target, Vector3 point, Vector3 normal, ProjectileType type, bool isOwner)
    {
        Played.Add(point);
    }
}
