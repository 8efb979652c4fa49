using UnityEngine;

/// <summary>
/// Switches every alarm light under LightsContainer on when an intruder alarm fires and off when
/// the alarm is cancelled.
/// </summary>
public class AlarmLightsManager : GameBaseBehaviour
{
    public GameObject LightsContainer;
    /// <summary>
    /// Filled only once in Start, so lights added to the container later are never switched.
    /// </summary>
    protected Assets.Scripts.Game.Props.AlarmLight[] lights;

	// Use this for initialization
	void Start ()
	{
        // Get a list of all of the alarm lights in the level
        lights = LightsContainer.GetComponentsInChildren<Assets.Scripts.Game.Props.AlarmLight>();

        // Make sure all of the lights are initially disabled
        for (var j = 0; j < lights.Length; j++)
        {
            lights[j].IsEnabled = false;
        }

        // Register the events with which we wish to work
        EventManager.Register<IntruderFoundAlarmEvent>(IntruderFound);
        EventManager.Register<CancelAlarmEvent>(CancelAlarm);
	}

    // Clean up delegates when this object is destroyed
    void OnDestroy()
    {
        EventManager.Unregister<IntruderFoundAlarmEvent>(IntruderFound);
        EventManager.Unregister<CancelAlarmEvent>(CancelAlarm);
    }

    void IntruderFound(AlarmEvent data)
    {
        // Enable all of the lights
        for (var j = 0; j < lights.Length; j++)
        {
            lights[j].IsEnabled = true;
        }
    }

    void CancelAlarm(AlarmEvent data)
    {
        // Disable all of the lights
        for (var j = 0; j < lights.Length; j++)
        {
            lights[j].IsEnabled = false;
        }
    }
}
