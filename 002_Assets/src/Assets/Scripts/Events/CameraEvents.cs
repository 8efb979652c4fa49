/// <summary>
/// Four data-free camera notifications about a temporary target: it was set, it was reached, its
/// time elapsed, and the camera returned from it. Listeners tell them apart by type alone.
/// </summary>
public class CameraTmpTargetSetEvent : BaseEvent
{
    public CameraTmpTargetSetEvent(object sender) : base(sender) { }
}

public class CameraReachedTmpTargetEvent : BaseEvent
{
    public CameraReachedTmpTargetEvent(object sender) : base(sender) { }
}

public class CameraTmpTargetTimeElapsedEvent : BaseEvent
{
    public CameraTmpTargetTimeElapsedEvent(object sender) : base(sender) { }
}

public class CameraReturnedFromTmpTargetEvent : BaseEvent
{
    public CameraReturnedFromTmpTargetEvent(object sender) : base(sender) { }
}
