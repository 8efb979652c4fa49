/// <summary>
/// Base of the events sent through the EventManager.
/// </summary>
public abstract class BaseEvent
{
    protected BaseEvent(object sender)
    {
        Sender = sender;
    }

    public object Sender { get; private set; }
}
