/*
 * Moves the catcher to its next waypoint and returns it to guarding when movement stops. Start
 * advances CurWP cyclically: from -1 it goes to 0, and from 2 with three waypoints it wraps to 0.
 */
using UnityEngine;

public class CatcherMoveToNextWP : CatcherState
{
    // Default constructor for calling from inheritor
    public CatcherMoveToNextWP() : this(null) { }
    public CatcherMoveToNextWP(Catcher machine) : base(machine) { }
    
    public override void Start()
    {
        var waypoints =
            Machine.Alarmed && Machine.AlarmWaypoints.Length > 0 ?
            Machine.AlarmWaypoints : Machine.Waypoints;

        // With no waypoints, CurWP is untouched and no move is issued; Execute then goes back to
        // guarding once movement reports Stopped.
        if (waypoints.Length == 0)
        {
            return;
        }

        Machine.CurWP = (Machine.CurWP + 1) % waypoints.Length;
        var wp = waypoints[Machine.CurWP].WP.position;

        Machine.Movement.MoveTo(wp, RotationType.Through180, true);
        Machine.AnimMoving = true;
    }

    public override void Execute()
    {                
        if (Machine.Movement.State == MovementState.Stopped)
        {
            // The guard animation flag is set before the switch, and CatcherGuardAtWP.Start sets
            // it as well.
            Machine.AnimGuard = true;
            Machine.ChangeState(Machine.GetState<CatcherGuardAtWP>());
        }
    }
    
    public override void Stop()
    {
        Machine.AnimMoving = false;
    }
}
