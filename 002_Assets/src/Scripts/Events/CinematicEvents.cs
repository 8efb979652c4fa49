namespace Assets.Scripts.Events
{
    /// <summary> The player skipped the running cinematic. </summary>
    public class CinematicCancelledEvent : BaseEvent
    {
        public CinematicCancelledEvent(object sender) : base(sender) { }
    }

    /// <summary> The player started panning the camera. </summary>
    public class CameraPanStartedEvent : BaseEvent
    {
        public CameraPanStartedEvent(object sender) : base(sender) { }
    }
}
