/*
 * Catcher state that walks to the stored alarm position, reissuing the move every update. Once
 * movement stops it sets the guard animation and switches to CatcherGuardAtWP. Stop clears the
 * moving animation.
 */
using UnityEngine;

public class CatcherCheckAlarm : CatcherState
{
	public CatcherCheckAlarm() : this(null)
	{
	}

	public CatcherCheckAlarm(Catcher machine) : base(machine)
	{
	}

	public override void Start()
	{
		Machine.Movement.MoveTo(Machine.AlarmPosition, RotationType.Through180, true);
		Machine.AnimMoving = true;
	}

	public override void Execute()
	{
		Machine.Movement.MoveTo(Machine.AlarmPosition, RotationType.Through180, true);
		if (Machine.Movement.State == MovementState.Stopped)
		{
			Machine.AnimGuard = true;
			Machine.ChangeState(Machine.GetState<CatcherGuardAtWP>());
		}
	}

	public override void Stop()
	{
		Machine.AnimMoving = false;
	}
}
