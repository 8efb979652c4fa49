/*
 * Switches a character between animated and ragdoll physics and restores that state after a save
 * is loaded. Setting Ragdoll to a new value makes the model's rigidbodies dynamic or kinematic,
 * toggles the listed objects and this object's other behaviours, raises RagdollChanged, and fires
 * enemy-destroyed and pager events if an IDestroyableEnemy component is present. Awake and Start
 * skip their defaults during deserialization so that OnDeserialized can apply the saved flag
 * instead.
 */
using System;
using Assets.Scripts.Events;
using UnityEngine;

public class RagdollSwitcher : GameBaseBehaviour
{
    [SerializeField]
    protected GameObject Model;

    [SerializeField]
    protected GameObject[] DisableOnSwitch;

    [SerializeThis]
    protected bool ragdoll;

    public event EventHandler RagdollChanged;

    public GameObject RagdollModel { get { return Model; } }

    public bool Ragdoll
    {
        get { return ragdoll; }
        set
        {
            // Assigning the same value again does nothing, so the events fire once per real
            // change.
            if (ragdoll == value) return;
            ragdoll = value;
            SetKinematic(!ragdoll);
            SetAllEnabled(!ragdoll);
            OnRagdollChanged();

            var enemy = this.GetInterfaceComponent<IDestroyableEnemy>();
            // Fired on every change, including a switch back to non-ragdoll.
            if (enemy != null)
            {
                EventManager.FireEvent(new EnemyDestroyedEvent(this));
                EventManager.FireEvent(new PagerMessageEvent(this) { MessageType = PagerMessageType.EnemyDestroyed, TimeOut = 3f});
            }

        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (this.IsBeingDeserialized() ) return;
        ragdoll = false;
    }

    void Start()
    {
        if (this.IsBeingDeserialized()) return;
        SetKinematic(true);
    }

    /// <summary>
    /// Replays the setter's effects for a restored flag without firing the enemy events.
    /// </summary>
    void OnDeserialized()
    {
        if (ragdoll)
        {
            SetKinematic(false);
            SetAllEnabled(false);
            OnRagdollChanged();
        }
        else
        {
            SetKinematic(true);
        }
    }
    protected void SetKinematic(bool state)
    {
        Rigidbody[] bodies = Model.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < bodies.Length; i++)
        {
            // Bodies on layer 8 keep their current state.
            if (bodies[i].gameObject.layer == 8)
                continue;
            bodies[i].isKinematic = state;
            bodies[i].detectCollisions = !state;
            // Gravity is turned on for every handled body in both modes.
            bodies[i].useGravity = true;

            var collider = bodies[i].collider;
            if (collider != null)
            {
                collider.enabled = !state;
            }

            // On switching to ragdoll, each part takes the root body's velocity so the motion
            // carries on.
            if (!state && CachedRigidbody != null)
            {
                bodies[i].velocity = CachedRigidbody.velocity;
            }
        }

        var animator = Model.GetComponent<Animator>();
        if (animator != null)
        {
            // The animator runs only while the parts are kinematic.
            animator.enabled = state;
        }
    }

    protected void SetAllEnabled(bool state)
    {
        for (int i = 0; i < DisableOnSwitch.Length; i++)
        {
            DisableOnSwitch[i].SetActive(state);
        }

        var components = GetComponents<MonoBehaviour>();
        for (int i = 0; i < components.Length; i++)
        {
            // Skips itself, while every other behaviour on this object follows state.
            if (components[i] == this) continue;
            components[i].enabled = state;
        }

        if (CachedRigidbody != null)
        {
            // The root body turns kinematic when the ragdoll parts take over.
            CachedRigidbody.isKinematic = !state;
        }
    }

    protected void OnRagdollChanged()
    {
        if (RagdollChanged != null)
            RagdollChanged(this, EventArgs.Empty);
    }
}
