/// <summary>The sensor component of the escape mode's robots: runs SensorEyesMelee.</summary>
public class PvPComponentSensors : ComponentSensors
{
    protected override SensorBase CreateSensor(Agent agent)
    {
        return new SensorEyesMelee(agent);
    }
}
