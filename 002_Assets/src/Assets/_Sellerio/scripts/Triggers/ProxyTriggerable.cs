/*
 * Forwards triggers to an ITriggerableByProxy component on the same object, found in Awake, and
 * takes its enabled flag from that component. A fresh start sets TriggerState from
 * InitialTriggerState, while deserialization keeps the saved state. The sender is not passed on.
 */
using UnityEngine;

public class ProxyTriggerable : Triggerable
{
    public int InitialTriggerState;
    private ITriggerableByProxy realTriggerable;

    public override bool TriggerEnabled
    {
        get
        {
            if(realTriggerable == null)
                return false;
            return realTriggerable.TriggerEnabled;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        realTriggerable = this.GetInterfaceComponent<ITriggerableByProxy>();

        if(this.IsBeingDeserialized())
            return;

        TriggerState = InitialTriggerState;
    }

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        return realTriggerable.Trigger(triggerState);
    }
}
