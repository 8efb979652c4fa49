/// <summary>
/// Two GUI visibility events: one only tells listeners to refresh, the other carries the new
/// enabled flag.
/// </summary>
public class UpdateGuiVisibilityEvent : BaseEvent
{
    public UpdateGuiVisibilityEvent(object sender) : base(sender) { }
}

public class ChangeGUIVisibilityEvent : BaseEvent
{
    public ChangeGUIVisibilityEvent(object sender, bool isGUIEnabled) : base(sender)
    {
        IsGUIEnabled = isGUIEnabled;
    }

    public bool IsGUIEnabled { get; private set; }
}
