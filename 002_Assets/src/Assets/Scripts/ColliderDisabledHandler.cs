/*
 * Delegate type for callbacks that receive the collider that was disabled.
 */
using UnityEngine;

public delegate void ColliderDisabledHandler(Collider collider);
