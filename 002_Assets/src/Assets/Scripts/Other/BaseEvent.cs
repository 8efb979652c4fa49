/// <summary>
/// Base of every event EventManager routes; it keeps the sender given at construction.
/// </summary>
public abstract class BaseEvent
{
    protected BaseEvent(object sender)
    {
        Sender = sender;
    }

    public object Sender { get; private set; }
}
