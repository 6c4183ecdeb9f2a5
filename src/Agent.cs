// Stand-in for the game's AI agent: holds its blackboard, world state and memory, and loses Health when
// hurt.
using UnityEngine;

public enum TeamType { None, Good, Bad }

public class Agent : MonoBehaviour
{
    public TeamType Team;
    public bool IsVisible = true;
    public bool IsProxy;
    public Transform TransformEye, TransformTarget;
    public AgentBlackBoard BlackBoard = new AgentBlackBoard();
    public WorldState WorldState = new WorldState();
    public Memory Memory = new Memory();

    public bool IsAlive { get { return BlackBoard.Health > 0; } }
    public bool IsOwner { get { return Player.LocalInstance && Player.LocalInstance.Owner == this; } }
    public Vector3 Position { get { return transform.position; } }
    public Vector3 Forward { get { return transform.forward; } }
    public ComponentWeapons WeaponComponent { get { return GetComponent<ComponentWeapons>(); } }
    public Transform Transform { get { return transform; } }
    public GameObject GameObject { get { return gameObject; } }
    // A man-sized box standing where the agent is.
    public Bounds Bounds { get { return new Bounds(Position + Vector3.up, new Vector3(1, 2, 1)); } }
    public Vector3 BoundCenter { get { return Bounds.center; } }
    public SkinnedMeshRenderer[] BodySkinnerMeshs { get { return GetComponentsInChildren<SkinnedMeshRenderer>(true); } }

    void Awake()
    {
        if (!TransformEye) TransformEye = transform;
        if (!TransformTarget) TransformTarget = transform;
        BlackBoard.Desires.Rotation = transform.rotation;
        BlackBoard.Owner = this;
    }

    // Team None is nobody's friend.
    public bool IsFriend(Agent other)
    {
        return Team != TeamType.None && other.Team == Team;
    }

    public void AddFactToMemory(Fact fact)
    {
        Memory.AddFact(fact);
    }

    // Health drops by the damage; the agent's actions get an injury, and a death once Health reaches 0. The
    // owner's injury and every death are broadcast; the dead take no more damage.
    public void TakeDamage(Agent attacker, float damage)
    {
        if (!IsAlive) return;
        BlackBoard.Health -= damage;
        AgentActionInjury injury = new AgentActionInjury { Attacker = attacker };
        BlackBoard.ActionAdd(injury);
        if (IsOwner) Messenger.Broadcast<Agent, AgentActionInjury>("MSG_PLAYER_DAMAGE", this, injury);
        if (BlackBoard.Health <= 0)
        {
            AgentActionDeath death = new AgentActionDeath { Attacker = attacker };
            BlackBoard.ActionAdd(death);
            Messenger.Broadcast<Agent, AgentActionDeath>(IsOwner ? "MSG_PLAYER_DEATH" : "MSG_ENEMY_DEATH", this, death);
        }
    }

    public ComponentSensors SensorsComponent;

    // Back to full Health.
    public void Realive()
    {
        BlackBoard.Health = BlackBoard.BaseSetup.MaxHealth;
    }
}

public class AgentHuman : Agent
{
}
