/*
 * Chooses the lift's next waypoint and hands it to the up or down movement state, depending on its
 * height relative to the lift.
 */
using UnityEngine;

public class LiftChangeState : LiftState
{
	// Default constructor for calling from inheritor
    public LiftChangeState() : this(null) { }
    public LiftChangeState(Lift machine) : base(machine) { }

	public override void Execute()
	{
        // With no waypoints, the lift stays in this state and checks again on each Execute.
        if (Machine.WaypointCount == 0)
        {
            return;
        }
        
		// The prefix increment and then the modulo wrap the index: CurrentWp 2 with three
		// waypoints becomes 0.
		Machine.CurrentWp = ++Machine.CurrentWp % Machine.WaypointCount;
        var target = Machine.Waypoints[Machine.CurrentWp].position;
        
        // A waypoint within 0.1 units of the lift (0.01 squared) is skipped, since the lift is
        // already there.
        if ((Machine.CachedTransform.position - target).sqrMagnitude < 0.01f)
        {
			Machine.CurrentWp = ++Machine.CurrentWp % Machine.WaypointCount;
            target = Machine.Waypoints[Machine.CurrentWp].position;
        }
		
		// Equal height counts as moving up.
		if (target.y >= Machine.CachedTransform.position.y)
		{			
			var state = Machine.GetState<LiftMoveUp>();
			// Target is set before ChangeState so that the movement state has its goal when it
			// runs.
			state.Target = target;
			Machine.ChangeState(state);
		}
		else
		{
			var state = Machine.GetState<LiftMoveDown>();
            state.Target = target;
			Machine.ChangeState(state);
		}
	}
}
