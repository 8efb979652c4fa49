/*
 * Destroys its own game object once its world height drops below MinHeight, checked every frame.
 */
using UnityEngine;

public class DestroyFallen : GameBaseBehaviour
{
    public float MinHeight;

    void Update()
    {
        if (CachedTransform.position.y < MinHeight)
        {
            Object.Destroy(gameObject);
        }
    }
}
