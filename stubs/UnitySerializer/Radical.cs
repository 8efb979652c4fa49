// Stand-in for Unity Serializer's Radical helpers (the Unity Serializer plug-in is not available): hierarchy helpers that
// also reach deactivated objects.
using UnityEngine;

public static class Radical
{
    public static void ActivateChildren(Component component)
    {
        SetChildrenActive(component.transform, true);
    }

    public static void DeactivateChildren(Component component)
    {
        SetChildrenActive(component.transform, false);
    }

    private static void SetChildrenActive(Transform parent, bool active)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            child.gameObject.SetActive(active);
            SetChildrenActive(child, active);
        }
    }

    // The first transform named name in the hierarchy under t (t included, depth first), active or not.
    public static Transform FindChildIncludingDeactivated(Transform t, string name)
    {
        if (t.name == name)
            return t;
        for (int i = 0; i < t.childCount; i++)
        {
            var found = FindChildIncludingDeactivated(t.GetChild(i), name);
            if (found != null)
                return found;
        }
        return null;
    }

    // The names from the root down to go, joined with '/'.
    public static string GetFullName(GameObject go)
    {
        var t = go.transform;
        string name = t.name;
        while ((t = t.parent) != null)
            name = t.name + "/" + name;
        return name;
    }
}
