/*
 * Applies an impulse on each physics step to every Pushable rigidbody inside this trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pusher : GameBaseBehaviour {

    [SerializeField]
    private Vector3 applyForce;

    private List<Pushable> affectedObjects;

    protected override void Awake()
    {
        base.Awake();
        affectedObjects = new List<Pushable>();
    }

    private Pushable GetPushable(Collider c)
    {
        // Trigger colliders and colliders without a rigidbody are ignored, and the Pushable is
        // looked up on the rigidbody's object.
        if (c.isTrigger) return null;
        if (c.attachedRigidbody == null) return null;
        return c.attachedRigidbody.GetComponent<Pushable>();
    }

    void FixedUpdate()
    {
        // Destroyed or inactive entries are dropped before forces are applied, so the loop never
        // touches them.
        affectedObjects.RemoveAll(p => !p || !p.gameObject.activeInHierarchy);
        for (int i = 0; i < affectedObjects.Count; i++)
        {
            affectedObjects[i].CachedRigidbody.AddForce(applyForce, ForceMode.Impulse);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Pushable pushable = GetPushable(other);

        if (!pushable) {
            return;
        }
        
        // Each entering collider adds an entry, so a rigidbody with two colliders is listed, and
        // pushed, twice until both exit.
        affectedObjects.Add(pushable);
    }

    private void OnTriggerExit(Collider other)
    {
        Pushable pushable = GetPushable(other);

        if (!pushable) {
            return;
        }

        affectedObjects.Remove(pushable);
    }
}
