/*
 * Data-free notifications that a cinematic was cancelled and that a camera pan started.
 */
namespace Assets.Scripts.Events
{
    public class CinematicCancelledEvent : BaseEvent
    {
        public CinematicCancelledEvent(object sender) : base(sender) { }
    }

    public class CameraPanStartedEvent : BaseEvent
    {
        public CameraPanStartedEvent(object sender) : base(sender) { }
    }
}
