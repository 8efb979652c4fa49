/*
 * Throws the box when a driller crashes into it, with an impulse of 1 to 2 in a random XZ
 * direction within 25 degrees of +x, plus 1 upward.
 */
using System;

using UnityEngine;

public class ThrowAwayBox : CollisionControlBox
{
    public override void DrillerCrashed(Vector3 point)
    {
        float forceValue = UnityEngine.Random.Range(1f, 2f);
        float angle = UnityEngine.Random.Range(-25f, 25f) * Mathf.Deg2Rad;
        Vector3 forceDirection = new Vector3(Mathf.Cos(angle) * forceValue, 1, Mathf.Sin(angle) * forceValue);
        CachedRigidbody.AddForce(forceDirection, ForceMode.Impulse);
    }
}
