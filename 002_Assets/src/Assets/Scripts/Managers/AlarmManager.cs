using UnityEngine;

/// <summary>
/// Manager responsible for managing the state of the global alarm.
/// </summary>
public class AlarmManager : Singleton<AlarmManager>
{
    // Whether or not the alarm is currently triggered
    [SerializeThis]
    protected bool alarmActive = false;

    // Total time since the alarm was triggered
    [SerializeThis]
    private float time = 0;

    /// <summary>
    /// How long the alarm will be active for before timing out.
    /// </summary>
    [SerializeThis]
    public float CancelTime = 30;
    
    /// <summary>
    /// Gets whether or not the alarm is currently active.
    /// </summary>
    public bool AlarmActive { get { return alarmActive; } protected set { alarmActive = value; } }

    /// <summary>
    /// Gets the amount of time remaining before the alarm times out.
    /// </summary>
    public float TimeRemaining { get { return CancelTime - time; } }

    // Use this for initialization
    void Start()
    {
        EventManager.Register<IntruderFoundAlarmEvent>(IntruderFound);
    }

    // Clean up delegates when this object is destroyed
    void OnDestroy()
    {
        EventManager.Unregister<IntruderFoundAlarmEvent>(IntruderFound);
    }

    // Update is called once per frame
    void Update()
    {
        // Don't update while expanding the level
        if (LevelSerializer.IsDeserializing)
            return;

        // The countdown only advances while the alarm is active, so once cancelled, time stays at
        // or above CancelTime until the next start.
        if (!AlarmActive)
            return;

        // With CancelTime 30, frames keep adding deltaTime until time reaches 30, and then the
        // alarm cancels itself.
        time += Time.deltaTime;

        // Should we cancel the alarm?
        if (time >= CancelTime)
            CancelAlarm();
    }

    void IntruderFound(IntruderFoundAlarmEvent data)
    {
        StartAlarm();
    }

    void StartAlarm()
    {
        AlarmActive = true;
        // Resetting here means a second intruder event during an active alarm restarts the full
        // CancelTime countdown.
        time = 0;
    }

    void CancelAlarm()
    {
        // time is left as is, so TimeRemaining stays at or below zero until StartAlarm resets it.
        AlarmActive = false;

        // Notify the world that we've canceled the alarm
        EventManager.FireEvent(new CancelAlarmEvent(this, Vector3.zero));
    }
}
