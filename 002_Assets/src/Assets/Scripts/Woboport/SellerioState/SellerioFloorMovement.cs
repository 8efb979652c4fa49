/*
 * Hands the character to a FloorMovement action and disables other actions while it runs. Each
 * frame it polls the action and returns to idle once the action no longer reports moving. A click
 * or double click cancels the movement, and Stop re-enables actions.
 */
using UnityEngine;

public class SellerioFloorMovement : SellerioState
{
	[SerializeThis]
	private FloorMovement action;

	public SellerioFloorMovement() : this(null) { }
	public SellerioFloorMovement(Sellerio machine) : base(machine) {}

	public override bool IsFollowable {
		get { return false; }
	}

	public override void Start()
	{
		action = (FloorMovement)Machine.CurrentAction;
		Machine.ActionEnabled = false;
		Machine.AnimMoving = true;

		action.Go(Machine);
	}

	public override void Execute()
	{
		// Polled each frame; the idle switch waits for the action's own IsMoving flag.
		if (action.IsMoving)
			return;
		
		Machine.ChangeState(Machine.GetState<SellerioIdle>());
	}

	public override void Stop()
	{
		Machine.ActionEnabled = true;
	}

	public override void Clicked(Vector3 pos)
	{
		action.Cancel();
	}

	public override void DoubleClicked(Vector3 pos)
	{
		Clicked(pos);
	}
}
