/// <summary>One of an agent's senses: Reset and Update run each frame, Over when it is done.</summary>
public abstract class SensorBase
{
    protected Agent Owner;

    protected SensorBase(Agent agent)
    {
        Owner = agent;
    }

    public abstract void Reset();
    public abstract void Update();
    public abstract void Over();
}
