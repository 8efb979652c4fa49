/*
 * Switches the sender into ragdoll mode. Fails when there is no sender or it lacks a
 * RagdollSwitcher.
 */
using UnityEngine;

public class RagdollOnTrigger : Triggerable
{
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        if(sender == null)
            return false;

        var ragdoll = sender.GetComponent<RagdollSwitcher>();

        if(ragdoll == null)
            return false;

        ragdoll.Ragdoll = true;

        return true;
    }
}
