/*
 * Triggers the targets when any collider with an attached rigidbody enters the helper collider,
 * passing that rigidbody's object as sender. By default it deactivates itself after the first hit.
 */
using UnityEngine;

public class CharacterTrigger : Trigger
{
    public TriggerHelper TriggerCollider;

    public bool SingleUse = true;

    protected override void Awake()
    {
        base.Awake();

        TriggerCollider.TriggerEnter += TriggerCollider_TriggerEnter;
    }

    void TriggerCollider_TriggerEnter(TriggerHelper sender, Collider other)
    {
        var rigidbody = other.attachedRigidbody;

        if(rigidbody == null)
            return;

        Triggered(rigidbody.gameObject);
    }

    protected virtual void Triggered(GameObject obj)
    {
        if(SingleUse)
            gameObject.SetActive(false);

        TriggerTarget(obj);
    }
}
