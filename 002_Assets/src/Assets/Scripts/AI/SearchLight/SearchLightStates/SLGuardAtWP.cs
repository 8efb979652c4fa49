/*
 * Holds the searchlight at its waypoint for GuardWPTime, then advances CurWP with wrap-around and
 * moves on; with no waypoints, it waits without counting time.
 */
using UnityEngine;
using Solvino.Extensions;

public class SLGuardAtWP : SLState
{
    [SerializeThis]
	private float time;
	
	// Default constructor for calling from inheritor
    public SLGuardAtWP() : this(null) { }
    public SLGuardAtWP(SearchLight machine) : base(machine) { }
	
	public override void Start()
	{
		time = 0;
	}
	
	public override void Execute()
	{		
		Machine.CheckStateChangeOnIntruder();
		
        if (Machine.WaypointsCount == 0)
        {
            return;
        }
		
		time += Time.deltaTime;
		if (time >= Machine.GuardWPTime)
		{
            // The index advances here rather than in SLMoveToNextWP, which flies to the current
            // CurWP.
            Machine.CurWP = (Machine.CurWP + 1) % Machine.Waypoints.Length;
			Machine.ChangeState(Machine.GetState<SLMoveToNextWP>());
		}
	}
  
}
