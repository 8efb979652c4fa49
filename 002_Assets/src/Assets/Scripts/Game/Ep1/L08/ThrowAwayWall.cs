/*
 * Pushes a rigidbody away from the plane z = ClearZ while it lies within ClearDistance of it, once
 * IsEnabled is set. With the defaults of 4 and 4, the band is z 0 to 8: at z = 5 the body is
 * accelerated by +10, at z = 3 or exactly 4 by -10, and outside the band nothing happens.
 */
using UnityEngine;

public class ThrowAwayWall : GameBaseBehaviour
{
    public bool IsEnabled;

    public float ClearZ = 4;
    public float ClearDistance = 4;
    public float Force = 10;

    private void FixedUpdate()
    {
        if (LevelSerializer.IsDeserializing) return;

        if (!IsEnabled) return;

        if (CachedRigidbody.position.z < ClearZ - ClearDistance || CachedRigidbody.position.z > ClearZ + ClearDistance)
            return;

        if (CachedRigidbody.position.z > ClearZ)
        {
            CachedRigidbody.AddForce(0, 0, Force, ForceMode.Acceleration);            
        }
        else
        {
            CachedRigidbody.AddForce(0, 0, -Force, ForceMode.Acceleration);  
        }
    }
}
