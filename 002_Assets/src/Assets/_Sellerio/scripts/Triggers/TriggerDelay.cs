/*
 * Fires DelayedTrigger once, Delay seconds after the latest trigger. Triggering again restarts the
 * countdown, and the remaining time is serialized and left untouched while a level deserializes.
 */
using UnityEngine;

public class TriggerDelay : Triggerable
{
    public float Delay = 2f;

    public ManualTrigger DelayedTrigger;

    [SerializeThis]
    float _time;

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        _time = Delay;
        return true;
    }

    protected void Update()
    {
        if(LevelSerializer.IsDeserializing)
            return;

        if(_time <= 0)
            return;

        _time -= Time.deltaTime;

        if(_time <= 0)
            DelayedTrigger.DoTrigger();
    }
}
