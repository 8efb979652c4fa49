/*
 * Triggers the targets on every collision, passing the other rigidbody's object as sender, or null
 * when there is none.
 */
using UnityEngine;

public class CollisionTrigger : Trigger
{
    void OnCollisionEnter(Collision collision)
    {
        GameObject sender = null;

        var rigidbody = collision.rigidbody;

        if(rigidbody != null)
            sender = rigidbody.gameObject;

        TriggerTarget(sender);
    }
}
