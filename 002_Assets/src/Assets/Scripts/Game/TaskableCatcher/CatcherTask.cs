/*
 * Abstract base for catcher tasks, holding the inspector settings they share: whether to react to
 * alarms, whether to run, an optional set of alarm waypoints with an override flag, and a path to
 * the next task.
 */
using UnityEngine;

public abstract class CatcherTask : GameBaseBehaviour
{
    [SerializeField]
    bool reactToAlarm = true;
    public bool ReactToAlarm { get { return reactToAlarm; } }

    [SerializeField]
    private bool run;
    public bool Run { get { return run; } }

    [SerializeField]
    private bool overrideAlarmWaypoints;
    public bool OverrideAlarmWaypoints { get { return overrideAlarmWaypoints; } }

    [SerializeField]
    private TimedWaypoint[] alarmWaypoints;
    public TimedWaypoint[] AlarmWaypoints { get { return alarmWaypoints; } }

    [SerializeField]
    private MovePath pathToNextTask;
    public MovePath PathToNextTask { get { return pathToNextTask; } }
}
