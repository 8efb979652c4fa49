/*
 * Hands out child objects in round-robin order and returns null when there are no children.
 */
using UnityEngine;

public class ObjectsPool : GameBaseBehaviour
{
    [SerializeThis]
    private int nextObject = 0;
    public GameObject GetNext()
    {
        if(CachedTransform.childCount == 0)
        {
            return null;
        }
        // Wraps before use so the index stays in range if children were removed; with 3 children,
        // 3 becomes 0.
        nextObject = nextObject % CachedTransform.childCount;

        var obj = CachedTransform.GetChild(nextObject).gameObject;
        nextObject++;
        return obj;
        
    }
}
