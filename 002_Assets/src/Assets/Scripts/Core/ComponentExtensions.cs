using UnityEngine;

public static class ComponentExtensions
{
    /// <summary> The component implementing T, or the one an InterfaceWrapper&lt;T&gt; on the object stands for. </summary>
    public static T GetInterfaceComponent<T>(this GameObject obj) where T : class
    {
        var component = obj.GetComponent(typeof(T)) as T;
        if (component != null)
            return component;

        var wrapper = obj.GetComponent(typeof(InterfaceWrapper<T>)) as InterfaceWrapper<T>;
        return wrapper != null ? wrapper.Interface : null;
    }

    /// <summary> Components of type T in the transform and all its children, inactive ones included. </summary>
    public static T[] GetAllComponentsInChildren<T>(this Transform transform) where T : Component
    {
        return transform.GetComponentsInChildren<T>(true);
    }
}
