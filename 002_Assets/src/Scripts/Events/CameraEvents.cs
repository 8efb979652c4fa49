/// <summary> Sent by the SpringCamera when it gets a temporary target. </summary>
public class CameraTmpTargetSetEvent : BaseEvent
{
    public CameraTmpTargetSetEvent(object sender) : base(sender) { }
}

/// <summary> Sent by the SpringCamera when it has reached its temporary target. </summary>
public class CameraReachedTmpTargetEvent : BaseEvent
{
    public CameraReachedTmpTargetEvent(object sender) : base(sender) { }
}

/// <summary> Sent by the SpringCamera when the time to look at its temporary target has elapsed. </summary>
public class CameraTmpTargetTimeElapsedEvent : BaseEvent
{
    public CameraTmpTargetTimeElapsedEvent(object sender) : base(sender) { }
}

/// <summary> Sent by the SpringCamera when it is back on its target. </summary>
public class CameraReturnedFromTmpTargetEvent : BaseEvent
{
    public CameraReturnedFromTmpTargetEvent(object sender) : base(sender) { }
}
