/*
 * Drives the catcher after an intruder: Start begins running toward the intruder's latest known
 * position, and each Execute either refreshes that target or, once within taze range, halts and
 * hands over to the taze state. LastIntruderPos on the machine holds where the intruder was last
 * seen. If the intruder reference is gone, the catcher finishes its current move and then returns
 * to guarding.
 */
using UnityEngine;
using Solvino.Extensions;

public class CatcherFollowIntruder : CatcherState
{
	// Default constructor for calling from inheritor
	public CatcherFollowIntruder() : this(null) { }
	public CatcherFollowIntruder(Catcher machine) : base(machine) { }
	
	public override void Start()
	{
		Debug.Log("Catcher is folloeing an intruder.\n");
		Machine.AnimMoving = true;
	    Machine.Running = true;

	    // Without an intruder, Start still moves toward the previously stored LastIntruderPos.
	    if (Machine.Intruder != null)
	    {
	        Machine.LastIntruderPos = Machine.Intruder.CachedTransform.position;
	    }

        Machine.Movement.MoveTo(Machine.LastIntruderPos, RotationType.Through180, true);
	}
	
	public override void Execute()
	{
        if (Machine.Intruder != null)
        {
            // When the intruder is not followable, the catcher keeps heading to the last stored
            // position instead of tracking the live one.
            var intruderPos =
                Machine.Intruder.IsFollowable ? 
                Machine.Intruder.CachedTransform.position : 
                Machine.LastIntruderPos;

            
            // Squared distances avoid a square root, so TazeDistanceSqr must hold the squared
            // range.
            float distanceSquared = (intruderPos - Machine.CachedTransform.position).sqrMagnitude;
            // Close enough to attack
            if (distanceSquared <= Catcher.TazeDistanceSqr)
            {
                Machine.Movement.Stop();
                Machine.AnimCapture = true;
                if (Machine.audioLaughterEvil != null)
                {
                    Machine.audioLaughterEvil.PlayDelayed(2.5f);
                }

                Machine.ChangeState(Machine.GetState<CatcherTazeIntruder>());
            }
            // Keep following intruder
            else
            {
                Machine.LastIntruderPos = intruderPos;

                Machine.Movement.MoveTo(intruderPos, RotationType.Through180, true);
            }
        }
        // The intruder left without going to an exit. Back to patrol.
        else if (Machine.Movement.State == MovementState.Stopped)
        {
            // This waits for the current move to end before returning to guard, so the catcher
            // reaches the last known position first.
            Machine.ChangeState(Machine.GetState<CatcherGuardAtWP>());
        }
	}
	
	public override void Stop()
	{
        // Clears the running and moving flags that Start set.
        Machine.Running      = false;
		Machine.AnimMoving = false;
	}
}
