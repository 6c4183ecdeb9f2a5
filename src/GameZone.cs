// Stand-in for the battle zone: the list of the AI agents in play (their spawner adds them).
using System.Collections.Generic;
using UnityEngine;

public class GameZone : MonoBehaviour
{
    public static GameZone Instance;
    public List<Agent> Enemies = new List<Agent>();

    void Awake()
    {
        Instance = this;
    }
}
