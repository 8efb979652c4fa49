/*
 * A CharacterTrigger that ignores any entering body without a Driller component.
 */
using UnityEngine;

public class DrillerTrigger : CharacterTrigger
{
    protected override void Triggered(GameObject obj)
    {
        Driller driller = obj.GetComponent<Driller>();

        if(driller == null)
            return;

        base.Triggered(obj);
    }
}
