/*
 * Each frame turns this object so its forward points from the active camera toward Transform's
 * position, with world up; it does nothing while either is missing.
 */
using UnityEngine;

public class Billboard : GameBaseBehaviour
{
    public Transform Transform;

    public void Update()
    {
        if (Transform == null || Singleton<GameManager>.Instance.ActiveCamera == null)
        {
            return;
        }

        transform.rotation = Quaternion.LookRotation(-1 * (Singleton<GameManager>.Instance.ActiveCamera.CachedTransform.position - Transform.position), Vector3.up);
    }
}
