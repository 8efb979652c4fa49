/*
 * Holds the lift open at a stop: movement and cage audio stop and the path blockers are cleared. A
 * LiftWait of zero means the lift waits for a trigger, which Start enables and Triggered consumes.
 * Any other value makes it leave after LiftWait seconds. Either way, the cage closes via
 * LiftCageUp and a LiftMovingEvent is fired.
 */
using UnityEngine;
using Solvino.Extensions;

public class LiftIdleForFixedPeriod : LiftState
{
	[SerializeThis]
	private float _elapsed;
	
	// Default constructor for calling from inheritor
    public LiftIdleForFixedPeriod() : this(null) { }
    public LiftIdleForFixedPeriod(Lift machine) : base(machine) { }

	public override void Start()
	{		
		Machine.AudioCageMovement.Stop();
		Machine.AudioLiftMovemet.Stop();
		Machine.PathBlockers[0].gameObject.SetActive(false);
		Machine.PathBlockers[1].gameObject.SetActive(false);
		
		_elapsed = 0;

        if (Machine.LiftWait == 0)
        {
            Machine.TriggerEnabled = true;
        }
    }

	public override void Execute ()
	{				
	  Machine.PathBlockers[0].gameObject.SetActive(false);
	  Machine.PathBlockers[1].gameObject.SetActive(false);
		
	  // A zero wait disables the timer entirely, so only Triggered can end this state.
	  if (Machine.LiftWait == 0)
	  {
		  return;	
	  }

	  _elapsed += Time.deltaTime;

	  // The comparison is strictly greater, so a LiftWait of 3 needs more than 3 accumulated
	  // seconds.
	  if (_elapsed > Machine.LiftWait)
	  {
	      Machine.ChangeState(Machine.GetState<LiftCageUp>());
	      EventManager.FireEvent(new LiftMovingEvent(Machine));
	  }
	}

	public override void Triggered()
	{
		if (Machine.LiftWait == 0)
		{					
			// The trigger is switched off here, matching Start, which switched it on for zero-wait
			// idling.
			Machine.TriggerEnabled = false;										
			Machine.ChangeState(Machine.GetState<LiftCageUp>());	
			EventManager.FireEvent(new LiftMovingEvent(Machine));		
		}
	}
}
