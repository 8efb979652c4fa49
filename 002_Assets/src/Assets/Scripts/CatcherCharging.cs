/*
 * Catcher state that walks the robot onto its assigned charger along a three-step path, then holds
 * in a charging phase until an intruder turns up. Start builds the path and starts the walk.
 * Execute polls Movement.State each update, going from MovingIn to Charging once stopped, and from
 * MovingOut to CatcherFollowIntruder once stopped. HandleIntruder is called by the Catcher when it
 * first picks up an intruder; it reverses the walk, restores sight and sets the Catcher running.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatcherCharging : CatcherState
{
	protected enum ChargingState
	{
		MovingIn,
		Charging,
		MovingOut
	}

	[SerializeThis()]
	protected Charger charger;
	[SerializeThis()]
	protected ChargingState state;
	[SerializeThis()]
	protected List<PathStepVector> path;

	public CatcherCharging()
		: this(null)
	{
	}

	public CatcherCharging(Catcher machine)
		: base(machine)
	{
		// The path is kept, not rebuilt, so HandleIntruder can walk the same steps back with
		// MoveToPathBack.
		path = new List<PathStepVector>();   
	}

	public bool IsMovingIn
	{
		get
		{
			return state == ChargingState.MovingIn;
		}
	}

	public bool IsCharging
	{
		get
		{
			return state == ChargingState.Charging;
		}
	}

	public bool IsMovingOut
	{
		get
		{
			return state == ChargingState.MovingOut;
		}
	}

	public override void Start()
	{
		// Catcher.Start only picks this state when UseCharger is set, powered and not broken, so
		// charger is expected to be non-null here.
		charger = Machine.UseCharger;

		// The dock point is 0.2 further in z than the charger, and besidePos is 2 units to its
		// side in x. For a charger at (5,0,3): pos is (5,0,3.2) and besidePos is (7,0,3.2);
		// frontPos is besidePos passed through SetZ(0).
		Vector3 pos = charger.CachedTransform.position + new Vector3(0, 0, 0.2f);
		Vector3 besidePos = pos + new Vector3(2, 0, 0);
		Vector3 frontPos = besidePos.SetZ(0);

		path.Clear();
		path.Add(new PathStepVector(
		             PathStepType.Walk,
		             Machine.CachedTransform.position,
		             frontPos
		         ));    
		path.Add(new PathStepVector(
		             PathStepType.Walk,
		             frontPos,
		             besidePos
		         ));
		path.Add(new PathStepVector(
		             PathStepType.Walk,
		             besidePos,
		             pos
		         ));

		Machine.Movement.MoveToPath(path, RotationType.Through180);
		Machine.AnimMoving = true;
		state = ChargingState.MovingIn;
	}

	public override void Execute()
	{
		switch (state)
		{
			case ChargingState.MovingIn:
				if (Machine.Movement.State != MovementState.Stopped)
				{
					return;
				}
				// Sight is masked out while docked, so only sound sensors can report Sellerio;
				// HandleIntruder turns it back on.
				Machine.DisableSight();
				Machine.Rotation.RotateTo(180f, RotationType.ShortestPath);
				Machine.AnimMoving = false;
				Machine.AnimCharging = true;
				charger.Charging = true;
				state = ChargingState.Charging;   
				break;

			// Nothing advances this phase; only HandleIntruder moves the state on to MovingOut.
			case ChargingState.Charging:
				break;

			case ChargingState.MovingOut:
				Machine.AnimCharging = false;
				if (Machine.Movement.State != MovementState.Stopped)
				{
					return;
				}
				Machine.AnimMoving = false;
				Machine.ChangeState(Machine.GetState<CatcherFollowIntruder>());
				break;
		}
	}

	public override void HandleIntruder()
	{
		// It will already be moving out or flushing the battery, trying to act on it now will cause bad things to happen.
		if (state == ChargingState.MovingOut)
		{
			return;
		}

		// He is still moving in and we detect sellerio, instead of freaking out we just turn around in mid step.
		if (state == ChargingState.MovingIn && Machine.Movement.State == MovementState.Moving)
		{
			// Mid walk-in, sight has not been disabled and the charger is not charging yet, so
			// reversing the current path is all that is needed.
			Machine.Movement.MoveCurrentPathBack();
		}
		else
		{
			Machine.Movement.MoveToPathBack(path, RotationType.Through180);
			Machine.EnableSight();
			charger.Charging = false;
			Machine.AnimMoving = true;
		}
		// Running makes the Catcher switch to RunSpeed through UpdateCurrentSpeed.
		Machine.Running = true;

		state = ChargingState.MovingOut;
	}
}
