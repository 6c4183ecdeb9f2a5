using UnityEngine;

/// <summary>
/// A level trap; its progress goes out with MSG_TRAP_PROGRESS as a TrapMSGData.
/// </summary>
public class TrapTrigger : MonoBehaviour
{
    public enum ETrapType
    {
        Normal,
        Treasure,
    }

    public enum ETrapEvent
    {
        Enter,
        Stay,
        Exit,
    }

    public class TrapMSGData
    {
        public ETrapType trapType;
        public ETrapEvent trapEvent;
        public bool isSuccess;
        public float passTime;
        public float allTime;
    }
}
