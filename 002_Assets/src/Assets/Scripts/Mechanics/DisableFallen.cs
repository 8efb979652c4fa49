/*
 * Deactivates its own game object on a frame when it sits below MinHeight in world height.
 */
using UnityEngine;

public class DisableFallen : GameBaseBehaviour
{
    public float MinHeight;

    void Update()
    {
        if (CachedTransform.position.y < MinHeight)
        {
            gameObject.SetActive(false);
        }
    }
}
