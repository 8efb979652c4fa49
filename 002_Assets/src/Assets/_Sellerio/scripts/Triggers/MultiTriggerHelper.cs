/*
 * Fans one trigger out to every Triggerable in Targets, passing each the same state and sender. It
 * counts as enabled only when its own flag is set and every target is enabled. It reports success
 * only if every target returned true, and it calls all targets even after one fails.
 */
using UnityEngine;

public class MultiTriggerHelper : Triggerable
{
    public Triggerable[] Targets;

    public override bool TriggerEnabled
    {
        get
        {
            if(!triggerEnabled)
                return false;

            if(Targets == null || Targets.Length == 0)
                return false;

            for(var i = 0; i < Targets.Length; ++i)
                if(!Targets[i].TriggerEnabled)
                    return false;

            return true;
        }
    }

    protected override bool DoTrigger(int triggerState = 0, GameObject sender = null)
    {
        if(Targets == null || Targets.Length == 0)
            return false;

        var retVal = true;

        for(var i = 0; i < Targets.Length; ++i)
            if(!Targets[i].Trigger(triggerState, sender))
                retVal = false;

        return retVal;
    }
}
