/*
 * Catcher task that adds a list of timed waypoints to patrol.
 */
using UnityEngine;

public class CatcherPatrolTask : CatcherTask
{
    [SerializeField]
    private TimedWaypoint[] waypoints;
    public TimedWaypoint[] Waypoints { get { return waypoints; } }
}
