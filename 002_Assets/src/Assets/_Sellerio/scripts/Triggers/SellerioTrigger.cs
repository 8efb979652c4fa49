/*
 * Narrows a character trigger to objects with a Sellerio component and ignores the rest.
 * Subclasses override SellerioTriggered, and the default passes on to the base trigger.
 */
using UnityEngine;

public class SellerioTrigger : CharacterTrigger
{
    protected override void Triggered(GameObject obj)
    {
        var sellerio = obj.GetComponent<Sellerio>();

        if(sellerio == null)
            return;

        SellerioTriggered(sellerio);
    }

    protected virtual void SellerioTriggered(Sellerio sellerio)
    {
        base.Triggered(sellerio.gameObject);
    }
}
