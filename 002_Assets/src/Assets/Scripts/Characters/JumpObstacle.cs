/*
 * Registers itself as ActiveJumpObstacle on a Sellerio whose rigidbody enters the linked trigger
 * and clears it on exit. It subscribes to the trigger events in Start and unsubscribes in
 * OnDestroy.
 */
using UnityEngine;
using Assets.Scripts.Geometry;

public class JumpObstacle : GameBaseBehaviour
{
    [SerializeField]
    private TriggerHelper triggerHelper;

	// Use this for initialization
	void Start ()
    {
        triggerHelper.TriggerEnter += TriggerEntered;
        triggerHelper.TriggerExit += TriggerExited;
	}
	
	void OnDestroy ()
    {
        triggerHelper.TriggerEnter -= TriggerEntered;
        triggerHelper.TriggerExit -= TriggerExited;
	}

    private void TriggerEntered(TriggerHelper sender, Collider other)
    {
        // Colliders without an attached rigidbody are ignored. The Sellerio is looked up on the
        // rigidbody's object, so a child collider of a Sellerio still counts.
        var rb = other.attachedRigidbody;
        if(rb == null)
            return;

        var sellerio = rb.GetComponent<Sellerio>();
        if(sellerio != null)
        {
            sellerio.ActiveJumpObstacle = this;
        }
    }

    private void TriggerExited(TriggerHelper sender, Collider other)
    {
        var rb = other.attachedRigidbody;
        if(rb == null)
            return;

        var sellerio = rb.GetComponent<Sellerio>();
        if(sellerio == null)
            return;

        // Clears the field on exit even if another obstacle has set it since.
        sellerio.ActiveJumpObstacle = null;
    }
}
