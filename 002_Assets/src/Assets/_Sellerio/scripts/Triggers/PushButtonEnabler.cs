/*
 * Sets the assigned push button's IsEnabled to the configured state when triggered. Fails if no
 * button is assigned.
 */
using UnityEngine;

public class PushButtonEnabler : Triggerable
{
    [SerializeField]
    protected PushButton pushButton;

    [SerializeField]
    protected bool state = true;

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        if(pushButton == null)
            return false;

        pushButton.IsEnabled = state;

        return true;
    }
}
