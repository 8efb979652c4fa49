/*
 * Base for objects that can be triggered. Trigger does nothing and returns false while
 * TriggerEnabled is off. Otherwise it stores the requested state and returns what the subclass's
 * DoTrigger returns.
 */
using UnityEngine;

public abstract class Triggerable : GameBaseBehaviour
{
    [SerializeThis]
    protected bool triggerEnabled = true;

    [SerializeThis]
    private int triggerState;

    public virtual bool TriggerEnabled
    {
        get { return triggerEnabled; }
        set { triggerEnabled = value; }
    }

    public int TriggerState
    {
        get { return triggerState; }
        set { triggerState = value; }
    }

    public virtual GameObject CameraTarget
    {
        get { return gameObject; }
    }

    public bool Trigger(int triggerState, GameObject sender = null)
    {
        if(!TriggerEnabled)
            return false;

        // The state is stored before DoTrigger runs, so the subclass already sees the new value.
        TriggerState = triggerState;

        return DoTrigger(triggerState, sender);
    }

    protected abstract bool DoTrigger(int triggerState, GameObject sender);
}
