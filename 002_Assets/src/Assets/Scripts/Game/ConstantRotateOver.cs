/*
 * Orbits the object about the centre of its collider's bounds, around a world-space Axis at Speed
 * degrees per second; the object must have a collider.
 */
using UnityEngine;

public class ConstantRotateOver : GameBaseBehaviour
{
    public float Speed;
    public Vector3 Axis = Vector3.up;

    void Update()
    {
        this.CachedTransform.RotateAround(this.collider.bounds.center, Axis, Speed * Time.deltaTime);
    }
}
