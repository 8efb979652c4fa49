/*
 * Flies the searchlight to Waypoints[CurWP] and switches to guarding when movement goes idle,
 * checking for intruders every frame.
 */
using UnityEngine;
using Solvino.Extensions;

public class SLMoveToNextWP : SLState
{
	// Default constructor for calling from inheritor
    public SLMoveToNextWP() : this(null) { }
    public SLMoveToNextWP(SearchLight machine) : base(machine) { }
	
	public override void Start()
	{
        // With no waypoints, no move is issued, and Execute goes to guarding once movement is
        // idle.
        if (Machine.Waypoints.Length == 0)
        {
            return;        
        }
        
        var wp = Machine.Waypoints[Machine.CurWP].position;

        Machine.Movement.MoveTo(wp);

	}
	
	public override void Execute()
	{	 
		Machine.CheckStateChangeOnIntruder();
		
		if (Machine.Movement.State == FlyMovementState.Idle)
		{
			Machine.ChangeState(Machine.GetState<SLGuardAtWP>());
		}
	}
	
	public override void Stop()
	{
        // This halts any unfinished flight when another state takes over.
        Machine.Movement.Stop();
	}
  
}
