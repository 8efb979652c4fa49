/*
 * Spins the object about its own local Axis at Speed degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

public class ConstantRotate : GameBaseBehaviour
{
    public float Speed;
    public Vector3 Axis = Vector3.up;

    void Update()
    {
        this.CachedTransform.rotation *= Quaternion.AngleAxis(Speed * Time.deltaTime, Axis);
    }
}
