/*
 * Declares empty virtual hooks for start, execute, stop, sensor detection, reset, deserialization
 * and destroy; concrete states override only what they need.
 */
using UnityEngine;

public abstract class MachineState
{
    public virtual void Start()
    {
    }

    public virtual void Execute()
    {
    }

    public virtual void Stop()
    {
    }

    public virtual void ObjectDetected(Sensor sensor, GameObject other)
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void OnDeserialized()
    {
    }

    public virtual void OnDestroy()
    {
    }
}
