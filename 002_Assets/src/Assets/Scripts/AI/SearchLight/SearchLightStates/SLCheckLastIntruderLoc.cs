/*
 * Makes the searchlight sweep around where the intruder was last seen. Start heads to a point 2
 * units to one side of LastIntruderLoc and 1 unit above it. Each time movement goes idle, Execute
 * aims at the opposite side, sweeping back and forth. Once PatrolTime has passed, the alarm is
 * cancelled and waypoint patrol resumes.
 */
using UnityEngine;
using Solvino.Extensions;

public class SLCheckLastIntruderLoc : SLState
{
    private const float PatrolTime = 15;
    private const float PatrolDistance = 2.0f;

    [SerializeThis]
	private float time;
	
	// Default constructor for calling from inheritor
    public SLCheckLastIntruderLoc() : this(null) { }
    public SLCheckLastIntruderLoc(SearchLight machine) : base(machine) { }
	
	public override void Start()
	{
		time = 0;
        var moveInX = (Machine.LastIntruderLoc.x - Machine.CachedTransform.position.x);
        // Beyond 3 units, the light overshoots past the location; for example, moving from x 0
        // toward x 10 it targets x 12.
        if (Mathf.Abs(moveInX) > PatrolDistance * 1.5f)
        {
		    Machine.Movement.MoveTo(
                Machine.LastIntruderLoc + new Vector3(moveInX < 0 ? -PatrolDistance : PatrolDistance, 1, 0));
        }
        else
        {
            // When the light is already close, the search centre moves to the light's own x and z
            // at the intruder's height, and the first move goes 2 units back the way it came.
            Machine.LastIntruderLoc = Machine.CachedTransform.position.SetY(Machine.LastIntruderLoc.y);
		    Machine.Movement.MoveTo(
                Machine.LastIntruderLoc + new Vector3(moveInX < 0 ? PatrolDistance : -PatrolDistance, 1, 0));
        }
	}
	
	public override void Execute()
	{
		Machine.CheckStateChangeOnIntruder();
		
        // Time accrues even while moving but is checked only when movement is idle, so the sweep
        // can run past 15 seconds.
        time += Time.deltaTime;
        if (Machine.Movement.State != FlyMovementState.Idle)
        {	
            return;
        }
        
        if (time >= PatrolTime)
        {
            Machine.CancelAlarm();
            Machine.ChangeState(Machine.GetState<SLMoveToNextWP>());
        }
        else
        {	
            // This alternates sides: from x -2 around centre 0 it targets x 2, then x -2 again.
            var moveInX = (Machine.LastIntruderLoc.x - Machine.CachedTransform.position.x);
		    Machine.Movement.MoveTo(
                Machine.LastIntruderLoc + new Vector3(moveInX < 0 ? -PatrolDistance : PatrolDistance, 1, 0));
        }
	}
	
	public override void Stop()
	{
		Machine.Movement.Stop();
	}
}
