/*
 * Names the Unity callback an update runs in; OnUpdate is zero, so it is the default.
 */
namespace AISystem
{
    public enum UpdateType
    {
        OnUpdate,
        OnFixedUpdate,
        OnLateUpdate,
        OnAnimatorIK,
        OnAnimatorMove
    }
} 
