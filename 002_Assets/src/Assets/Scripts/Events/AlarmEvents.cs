/*
 * Alarm events that each carry the world position they concern. The five concrete classes add no
 * data, so listeners tell found, lost, detected, undetected and cancelled apart only by the event
 * type they register for.
 */
using UnityEngine;

public abstract class AlarmEvent : BaseEvent
{
    protected AlarmEvent(object sender, Vector3 position) : base(sender)
    {
        Position = position;
    }

    /// <summary>
    /// Set only in the constructor, so listeners can read it but not change it.
    /// </summary>
    public Vector3 Position { get; private set; }
}

public class IntruderFoundAlarmEvent : AlarmEvent
{
    public IntruderFoundAlarmEvent(object sender, Vector3 position) : base(sender, position) { }
}

public class IntruderLostAlarmEvent : AlarmEvent
{
    public IntruderLostAlarmEvent(object sender, Vector3 position) : base(sender, position) { }
}

public class IntruderDetectedAlarmEvent : AlarmEvent
{
    public IntruderDetectedAlarmEvent(object sender, Vector3 position) : base(sender, position) { }
}

public class IntruderUndetectedAlarmEvent : AlarmEvent
{
    public IntruderUndetectedAlarmEvent(object sender, Vector3 position) : base(sender, position) { }
}

public class CancelAlarmEvent : AlarmEvent
{
    public CancelAlarmEvent(object sender, Vector3 position) : base(sender, position) { }
}
