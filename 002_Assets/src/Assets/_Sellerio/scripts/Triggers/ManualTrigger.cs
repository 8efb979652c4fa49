/*
 * A Trigger fired from code through DoTrigger, as TriggerDelay does.
 */
using UnityEngine;

public class ManualTrigger : Trigger
{
    public bool DoTrigger()
    {
        return TriggerTarget();
    }
}
