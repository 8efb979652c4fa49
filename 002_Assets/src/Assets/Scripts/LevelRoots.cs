/*
 * Three static accessors hand out scene root transforms by name. Each caches its own root in a
 * static field through LevelRoots.Get, which finds the object or creates it.
 */
using UnityEngine;

public static class DynamicObjects
{
    private static Transform root;

    public static Transform gameObjectTransform
    {
        get { return LevelRoots.Get(ref root, "DynamicObjects"); }
    }
}

public static class WaypointCollections
{
    private static Transform root;

    public static Transform gameObjectTransform
    {
        get { return LevelRoots.Get(ref root, "WaypointCollections"); }
    }
}

public static class EnviroObjects
{
    private static Transform root;

    public static Transform gameObjectTransform
    {
        get { return LevelRoots.Get(ref root, "EnviroObjects"); }
    }
}

internal static class LevelRoots
{
    /// <summary> The scene's root object of that name, made if the scene has none. </summary>
    public static Transform Get(ref Transform root, string name)
    {
        // Unity's null check is also true for a destroyed transform, so once its object is gone,
        // for example after a scene change, the next read finds or creates it again.
        if (root == null)
        {
            var obj = GameObject.Find(name);
            root = (obj != null ? obj : new GameObject(name)).transform;
        }
        return root;
    }
}
