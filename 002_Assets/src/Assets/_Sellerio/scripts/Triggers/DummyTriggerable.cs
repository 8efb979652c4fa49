/*
 * A Triggerable that does nothing and always reports success.
 */
using UnityEngine;

public class DummyTriggerable : Triggerable
{
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        return true;
    }
}
