/*
 * Subscribes to ExitTrigger and, when a collider enters, calls Exit on an ICanExit component found
 * on that collider's parent object.
 */
using UnityEngine;

public class Exit : GameBaseBehaviour
{
    //Unity references
    public TriggerHelper ExitTrigger;
    
    private void Start()
    {
        if (ExitTrigger != null)
        {
            ExitTrigger.TriggerEnter += TriggerEnter;
        }
    }

    private void TriggerEnter(TriggerHelper sender, Collider other)
    {
        // The entering collider must have a parent transform; the lookup is done on the parent's
        // object, not on the collider's own.
        var e = other.transform.parent.gameObject.GetInterfaceComponent<ICanExit>();
        if (e != null)
        {
            e.Exit(this);
        }
    }
}
