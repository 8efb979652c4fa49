/*
 * Catcher task that adds one waypoint transform to guard.
 */
using UnityEngine;

public class CatcherGuardTask : CatcherTask
{
    [SerializeField]
    private Transform waypoint;
    public Transform Waypoint { get { return waypoint; } }
}
