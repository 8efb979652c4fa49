/// <summary>
/// Contract for a target a proxy triggers with a state number, reporting success.
/// </summary>
public interface ITriggerableByProxy
{
    bool TriggerEnabled { get; }

    bool Trigger(int triggerState);
}
