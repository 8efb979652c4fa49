using UnityEngine;

// Stands for the T on Target (Unity can't reference interfaces): GetInterfaceComponent<T> answers Target's component.
public abstract class InterfaceWrapper<T> : GameBaseBehaviour where T : class
{
    public GameObject Target;

    public T Interface
    {
        // Null when Target is unset or has no component implementing T.
        get { return Target != null ? Target.GetComponent(typeof(T)) as T : null; }
    }
}
