// Stand-in for the local player: the agent it controls.
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player LocalInstance;
    public Agent Owner;

    void Awake()
    {
        LocalInstance = this;
    }
}
