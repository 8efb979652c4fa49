/*
 * Reacts to trigger entry by finding the rigidbody that owns the touching collider and ignoring
 * Sellerio. It removes catchers or belt-carried objects and leaves everything else alone. Removal
 * deactivates the object when onlyDisable is set and destroys it otherwise. Removing a catcher
 * then raises CatcherDestroyed.
 */
using System;
using UnityEngine;

public class DestroyOnTouch : GameBaseBehaviour
{
    [SerializeField]
    private bool onlyDisable;

    public event EventHandler CatcherDestroyed;

    protected void OnCatcherDestroyed()
    {
        var handler = CatcherDestroyed;
        if (handler != null) handler(this, null);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody == null)
        {
            return;
        }

        var obj = other.attachedRigidbody.gameObject;
        var sellerio = obj.GetComponent<Sellerio>();
        if (sellerio != null)
        {
            return;
        }

        var isCatcher = false;
        // A catcher resolves to the parent holding its AI component, so the whole catcher is
        // removed, not just the touched body.
        var catcher = obj.GetComponentInParent<CatcherAI>();
        if (catcher != null)
        {
            obj = catcher.gameObject;
            isCatcher = true;
        }
        else
        {
            var taskableCatcher = obj.GetComponentInParent<TaskableCatcher>();
            if (taskableCatcher != null)
            {
                obj = taskableCatcher.gameObject;
                isCatcher = true;
            }
            else if (obj.GetComponent<MovedByBelt>() == null) return;
        }

        if (onlyDisable)
        {
            obj.SetActive(false);
        }
        else
        {
            Destroy(obj);
        }

        // The event fires after removal, so handlers see the catcher already deactivated or queued
        // for destruction.
        if (isCatcher)
        {
            OnCatcherDestroyed();
        }
    }
}
