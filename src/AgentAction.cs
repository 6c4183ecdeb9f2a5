/// <summary>Something that happens to an agent, handed to its blackboard's ActionHandler.</summary>
public class AgentAction
{
    public AgentActionFactory.Type Type;
    public Agent Attacker;
}

public static class AgentActionFactory
{
    public enum Type { Injury, Death }
}

public class AgentActionInjury : AgentAction
{
    public AgentActionInjury() { Type = AgentActionFactory.Type.Injury; }
}

public class AgentActionDeath : AgentAction
{
    public AgentActionDeath() { Type = AgentActionFactory.Type.Death; }
}
