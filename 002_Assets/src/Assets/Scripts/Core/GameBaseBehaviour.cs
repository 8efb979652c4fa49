/*
 * Base MonoBehaviour for game objects. It caches the Transform, Rigidbody and Collider lookups on
 * first use, searches descendants by name breadth first, reaches interface components through the
 * GameObject extension, instantiates prefabs under their own names and tests layer masks.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameBaseBehaviour : MonoBehaviour
{
    [System.NonSerialized] private Transform cachedTransform;
    [System.NonSerialized] private Rigidbody cachedRigidbody;
    [System.NonSerialized] private Collider cachedCollider;

    public Transform CachedTransform
    {
        get { return cachedTransform != null ? cachedTransform : (cachedTransform = transform); }
    }

    public Rigidbody CachedRigidbody
    {
        // Without a Rigidbody the cache stays null, so every read calls GetComponent again.
        get { return cachedRigidbody != null ? cachedRigidbody : (cachedRigidbody = GetComponent<Rigidbody>()); }
    }

    public Collider CachedCollider
    {
        get { return cachedCollider != null ? cachedCollider : (cachedCollider = GetComponent<Collider>()); }
    }

    /// <summary>
    /// Empty and virtual, so that subclasses can override it and call base.Awake, as Ladder and
    /// Monorail do.
    /// </summary>
    protected virtual void Awake()
    {
    }

    public Transform FindChildRecursive(string name)
    {
        return FindChildRecursive(CachedTransform, name);
    }

    /// <summary> The first descendant of root named name, nearest levels first. </summary>
    public static Transform FindChildRecursive(Transform root, string name)
    {
        foreach (var child in Descendants(root))
        {
            if (child.name == name)
                return child;
        }
        return null;
    }

    public List<Transform> FindChildrenRecursive(string name)
    {
        var found = new List<Transform>();
        foreach (var child in Descendants(CachedTransform))
        {
            if (child.name == name)
                found.Add(child);
        }
        return found;
    }

    /// <summary>
    /// Lazy breadth-first walk that yields every descendant level by level, without the root
    /// itself. FindChildRecursive stops at the first match.
    /// </summary>
    private static IEnumerable<Transform> Descendants(Transform root)
    {
        var queue = new Queue<Transform>();
        queue.Enqueue(root);
        while (queue.Count > 0)
        {
            foreach (Transform child in queue.Dequeue())
            {
                yield return child;
                queue.Enqueue(child);
            }
        }
    }

    public T GetInterfaceComponent<T>() where T : class
    {
        return gameObject.GetInterfaceComponent<T>();
    }

    /// <summary> Instantiates prefab; the instance keeps the prefab's name. </summary>
    public GameObject InstantiateWithPrefab(GameObject prefab)
    {
        var instance = (GameObject)Instantiate(prefab);
        // Instantiate adds "(Clone)" to the copy's name, and this line puts the prefab's name
        // back.
        instance.name = prefab.name;
        return instance;
    }

    public T InstantiateWithPrefab<T>(T prefab) where T : Component
    {
        var instance = (T)Instantiate(prefab);
        instance.gameObject.name = prefab.gameObject.name;
        return instance;
    }

    public static bool IsInLayerMask(GameObject obj, LayerMask mask)
    {
        // Each layer index is one bit of the mask. For example, layer 3 tests the bit with value
        // 8.
        return (mask.value & (1 << obj.layer)) != 0;
    }
}
