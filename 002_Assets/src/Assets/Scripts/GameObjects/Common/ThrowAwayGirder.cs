/*
 * Flings a kinematic girder off when a driller crashes into it: its children move to layer 10,
 * physics takes over with a push, a spin and a lasting force, and the scene's SpringCamera shakes
 * if Awake found one.
 */
using UnityEngine;

public class ThrowAwayGirder : CollisionControlBox
{
    private SpringCamera cam;

    protected override void Awake()
    {
        base.Awake();

        cam = (SpringCamera)FindObjectOfType(typeof(SpringCamera));
    }

    public override void DrillerCrashed(Vector3 point)
    {
        // Only a kinematic girder reacts, and it is made non-kinematic here, so only the first
        // crash throws it.
        if (CachedRigidbody.isKinematic)
        {
            for (int i = 0; i < CachedTransform.childCount; ++i)
            {
                CachedTransform.GetChild(i).gameObject.layer = 10;
            }
            CachedRigidbody.isKinematic = false;
            // Girders beyond z 4 are pushed and kept pulled toward +z and spun one way, the others
            // toward -z and spun the other way; both get the same downward pull of 3.
            if (CachedRigidbody.position.z > 4)
            {
                ConstantForce constForce = gameObject.AddComponent<ConstantForce>();
                constForce.force = new Vector3(0, -3f, 2);
                CachedRigidbody.AddTorque(0, -100, 0, ForceMode.Force);
                CachedRigidbody.AddForce(new Vector3(100, 100, 100), ForceMode.Force);
            }
            else
            {
                ConstantForce constForce = gameObject.AddComponent<ConstantForce>();
                constForce.force = new Vector3(0, -3f, -2);
                CachedRigidbody.AddTorque(0, 100, 0, ForceMode.Force);
                CachedRigidbody.AddForce(new Vector3(100, 100, -100), ForceMode.Force);
            }

            if (cam != null)
            {
                cam.Shake(false);
            }
        }
    }
}
