/*
 * Resting state that re-enables actions, clears the movement animations and stops sounds. After
 * more than 6.25 seconds it switches to the idle-action state. A click or double click starts a
 * move when MoveOnClick succeeds, and dragging up jumps unless the character is in stealth without
 * jumping drag mode.
 */
using UnityEngine;

public class SellerioIdle : SellerioState
{
	private float idleTime;

	public SellerioIdle() : this(null) { }
	public SellerioIdle(Sellerio machine) : base(machine)
	{
		// Set in the constructor, so SellerioIdleAction inherits it through base(machine).
		StealthSwitchEnabled = true;
	}
		
	public override void Start()
	{
		Machine.ActionEnabled = true;
		Machine.AnimMoving = false;
		Machine.AnimMovingBack = false;
		Machine.StopSounds();
		idleTime = 0;
	}

	public override void Execute()
	{
		idleTime += Time.deltaTime;
		if (idleTime > 6.25f) {
			Machine.ChangeState(Machine.GetState<SellerioIdleAction>());
		}
	}

	public override void Clicked(Vector3 pos)
	{
		if (MoveOnClick(pos)) {
			Machine.ChangeState(Machine.GetState<SellerioMove>());
		}
	}

	public override void DoubleClicked(Vector3 pos)
	{
		if (MoveOnClick(pos, true)) {
			Machine.ChangeState(Machine.GetState<SellerioMove>());
		}
	}

	public override void DraggedUp(TKSwipeDirection direction)
	{
		if (Machine.DragMode == Sellerio.SellerioDragMode.Jumping || !Machine.StealthMode) {
			Jump(direction);
		}
	}
}
