using UnityEngine;

/// <summary>
/// Lets an object stand for an implementation of T on another object (Unity can't reference interfaces):
/// GetInterfaceComponent&lt;T&gt; on this object answers Target's component.
/// </summary>
public abstract class InterfaceWrapper<T> : GameBaseBehaviour where T : class
{
    public GameObject Target;

    public T Interface
    {
        get { return Target != null ? Target.GetComponent(typeof(T)) as T : null; }
    }
}
