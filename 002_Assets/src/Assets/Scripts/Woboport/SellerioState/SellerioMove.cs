/*
 * Walking state of Sellerio: clicks can start new moves, drags jump or slide, and once movement
 * has stopped with no run-jump under way, Execute switches to the idle state.
 */
using System.Collections;
using UnityEngine;

public class SellerioMove : SellerioState
{
	public SellerioMove() : this(null) { }
	public SellerioMove(Sellerio machine) : base(machine)
	{
		StealthSwitchEnabled = true;
	}

	public override void Start()
	{
		Machine.AnimMoving = true;
	}

	public override void Execute()
	{
		if (Machine.Movement.State == MovementState.Stopped && !Machine.RunJump)
			Machine.ChangeState(Machine.GetState<SellerioIdle>());
	}

	public override void Stop()
	{
		Machine.Movement.Stop();
	}

	/// <summary>Called when a click has started a new movement while walking.</summary>
	protected virtual void MovementChanged() { }

	public override void Clicked(Vector3 pos)
	{
		if (MoveOnClick(pos))
			MovementChanged();
	}

	public override void DoubleClicked(Vector3 pos)
	{
		if (MoveOnClick(pos, true))
			MovementChanged();
	}

	public override void DraggedUp(TKSwipeDirection direction)
	{
		// In stealth mode an upward drag jumps only when DragMode is Jumping; outside stealth mode
		// it always jumps.
		if (Machine.DragMode == Sellerio.SellerioDragMode.Jumping || !Machine.StealthMode)
			Jump(direction);
	}

	public override void DraggedDown(TKSwipeDirection direction)
	{
		// No new slide starts while one runs, so only one Slide coroutine is alive at a time.
		if (Machine.Movement.State == MovementState.Moving && !Machine.Sliding && !Machine.RunJump)
			Machine.StartCoroutine(Slide());
	}

	private IEnumerator Slide()
	{
		Machine.Sliding = true;
		yield return new WaitForSeconds(Machine.SlideTime);
		Machine.Sliding = false;
	}
}
