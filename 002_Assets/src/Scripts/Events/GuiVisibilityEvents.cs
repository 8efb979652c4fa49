/// <summary> The GUI elements re-check whether they are to be shown. </summary>
public class UpdateGuiVisibilityEvent : BaseEvent
{
    public UpdateGuiVisibilityEvent(object sender) : base(sender) { }
}

/// <summary> Shows or hides the GUI. </summary>
public class ChangeGUIVisibilityEvent : BaseEvent
{
    public ChangeGUIVisibilityEvent(object sender, bool isGUIEnabled) : base(sender)
    {
        IsGUIEnabled = isGUIEnabled;
    }

    public bool IsGUIEnabled { get; private set; }
}
