/*
 * Keeps a list of the colliders inside this trigger and raises enter and exit events. A further
 * event fires when an exit leaves the list empty.
 */
using System.Collections.Generic;

using UnityEngine;

public class TriggerHelper : GameBaseBehaviour
{
    public delegate void TriggerEventHandler(TriggerHelper sender, Collider other);

    public event TriggerEventHandler TriggerEnter;
    public event TriggerEventHandler TriggerExit;
    public event TriggerEventHandler TriggerAllExit;

    private readonly List<Collider> inside = new List<Collider>();

    void OnTriggerEnter(Collider other)
    {
        // A collider is listed once even if it enters twice.
        if(!inside.Contains(other))
            inside.Add(other);

        if(TriggerEnter != null)
            TriggerEnter(this, other);
    }

    void OnTriggerExit(Collider other)
    {
        inside.Remove(other);
        // Drops colliders destroyed while inside, so stale entries cannot keep the count above
        // zero.
        inside.RemoveAll(c => c == null);

        if(TriggerExit != null)
            TriggerExit(this, other);

        if(inside.Count == 0 && TriggerAllExit != null)
            TriggerAllExit(this, other);
    }
}
