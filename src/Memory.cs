using System.Collections.Generic;
using UnityEngine;

public enum EventTypes { EnemySee, EnemyLost, EnemyInjuredMe }

/// <summary>Something the agent knows: an event about an agent at a position, valid for LiveTime seconds.</summary>
public class Fact
{
    public EventTypes Type;
    public Agent Agent;
    public Vector3 Position;
    public float LiveTime, Delay, StartTime;
}

public static class FactFactory
{
    public static Fact Create(EventTypes type)
    {
        return new Fact { Type = type };
    }
}

/// <summary>The agent's facts; a new fact replaces the one of the same type about the same agent.</summary>
public class Memory
{
    readonly List<Fact> facts = new List<Fact>();

    public void AddFact(Fact fact)
    {
        facts.RemoveAll(f => f.Type == fact.Type && f.Agent == fact.Agent);
        fact.StartTime = Time.time;
        facts.Add(fact);
    }

    public Fact GetFact(EventTypes type)
    {
        return facts.Find(f => f.Type == type);
    }

    // A fact whose live time has not run out.
    public Fact GetValidFact(EventTypes type)
    {
        return facts.Find(f => f.Type == type && Time.time < f.StartTime + f.LiveTime);
    }

    public void RemoveFact(EventTypes type)
    {
        facts.RemoveAll(f => f.Type == type);
    }
}
