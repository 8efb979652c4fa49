/*
 * Static registry of live Collectible instances, filled and emptied by their Awake and OnDestroy.
 * Registering a duplicate and unregistering an unknown item are both ignored, with a warning only
 * in debug builds. AllCollectibles returns a read-only wrapper over the same list, so it always
 * shows the current contents but cannot be changed through it.
 */
using System;
using System.Collections.Generic;

public static class Collectibles {
    private static List<Collectible> collectibles;
    private static IList<Collectible> readOnlyCollectibles;

    static Collectibles()
    {
        collectibles = new List<Collectible>();
        readOnlyCollectibles = collectibles.AsReadOnly();
    }

    public static IList<Collectible> AllCollectibles
    {
        get
        {
            return readOnlyCollectibles;
        }
    }

    public static void Register(Collectible collectible)
    {
        // IndexOf is a linear scan, so each registration costs time proportional to the number
        // already registered.
        if (collectibles.IndexOf(collectible) >= 0)
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.LogWarning("Collectible already registered: " + collectible.name);
            }
            return;
        }
        collectibles.Add(collectible);
    }

    public static void Unregister(Collectible collectible)
    {
        if (!collectibles.Remove(collectible))
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.LogWarning("Collectible not registered: " + collectible.name);
            }
        }
    }
}
