/*
 * Makes one sensor in Start, chosen by Sensor, updates it each frame, and calls Over on it when
 * the object is destroyed.
 */
using UnityEngine;

/// <summary>Gives the agent the sensor its scene names and runs it each frame.</summary>
public class ComponentSensors : MonoBehaviour
{
    public enum SensorType { EyesPlayer, EyesAI, EyesMaster }

    public SensorType Sensor;
    SensorBase sensor;

    void Start()
    {
        sensor = CreateSensor(GetComponent<Agent>());
    }

    protected virtual SensorBase CreateSensor(Agent agent)
    {
        switch (Sensor)
        {
            case SensorType.EyesAI: return new SensorEyesAI(agent);
            case SensorType.EyesMaster: return new SensorEyesMaster(agent);
            // EyesPlayer and any other value give SensorEyesPlayer.
            default: return new SensorEyesPlayer(agent);
        }
    }

    void Update()
    {
        sensor.Update();
    }

    void OnDestroy()
    {
        // Null when the object is destroyed before Start ran.
        if (sensor != null) sensor.Over();
    }
}
