using UnityEngine;

/// <summary>
/// Trigger that fires its targets when alarm events (intruder found, intruder lost, alarm cancelled) are raised
/// </summary>
public class AlarmTrigger : Trigger
{
    /// <summary>
    /// Change state of each target if a player has been seen by a sentry
    /// </summary>
    public bool IntruderFound = true;

    /// <summary>
    /// Change state of each target if no more players are visible to sentries
    /// </summary>
    public bool IntruderLost = false;

    /// <summary>
    /// Change state of each target if the alarm has been cancelled
    /// </summary>
    public bool CancelAlarm = false;

    /// <summary>
    /// Only trigger AlarmTrigger once
    /// </summary>
    public bool OneTimeUse;

    /// <summary>
    /// Per-event-kind usage flags, read only when OneTimeUse is set, so each kind can fire once on
    /// its own.
    /// </summary>
    private bool _intruderFoundUsed = false;
    private bool _intruderLostUsed = false;
    private bool _cancelAlarmUsed = false;

    void Start()
    {
        EventManager.Register<IntruderFoundAlarmEvent>(AlarmEventFired);
        EventManager.Register<IntruderLostAlarmEvent>(AlarmEventFired);
        EventManager.Register<CancelAlarmEvent>(AlarmEventFired);
    }

    /// <summary>
    /// Unregister here so the event manager does not call back into a destroyed trigger.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventManager.Unregister<IntruderFoundAlarmEvent>(AlarmEventFired);
        EventManager.Unregister<IntruderLostAlarmEvent>(AlarmEventFired);
        EventManager.Unregister<CancelAlarmEvent>(AlarmEventFired);
    }

    /// <summary>
    /// One handler serves all three alarm events; each flag selects which kinds fire the targets.
    /// </summary>
    void AlarmEventFired(AlarmEvent data)
    {
        if(IntruderFound && data is IntruderFoundAlarmEvent)
        {
            // With OneTimeUse off this always fires; with it on, each kind fires only the first
            // time.
            if((OneTimeUse && !_intruderFoundUsed) || !OneTimeUse)
            {
                _intruderFoundUsed = true;
                TriggerTarget();
                return;
            }
        }

        if(IntruderLost && data is IntruderLostAlarmEvent)
        {
            if((OneTimeUse && !_intruderLostUsed) || !OneTimeUse)
            {
                _intruderLostUsed = true;
                TriggerTarget();
                return;
            }
        }

        if(CancelAlarm && data is CancelAlarmEvent)
        {
            if((OneTimeUse && !_cancelAlarmUsed) || !OneTimeUse)
            {
                _cancelAlarmUsed = true;
                TriggerTarget();
            }
        }
    }
}
