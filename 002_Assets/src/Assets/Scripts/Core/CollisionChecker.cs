/*
 * Tracks the non-trigger colliders now inside this object's trigger, and Collides reports whether
 * any of them still counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionChecker : GameBaseBehaviour
{
    private readonly List<Collider> colliders = new List<Collider>();

    public bool Collides
    {
        get
        {
            // Colliders that are destroyed, disabled or deactivated send no exit event, so they
            // are pruned here before counting.
            colliders.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
            return colliders.Count > 0;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger && !colliders.Contains(other))
            colliders.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        colliders.Remove(other);
    }
}
