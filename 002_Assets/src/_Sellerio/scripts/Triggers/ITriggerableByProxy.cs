/// <summary>
/// An object triggered through a ProxyTriggerable on the same GameObject.
/// </summary>
public interface ITriggerableByProxy
{
    bool TriggerEnabled { get; }

    bool Trigger(int triggerState);
}
