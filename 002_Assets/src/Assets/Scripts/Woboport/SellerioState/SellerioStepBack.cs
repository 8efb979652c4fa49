/*
 * Step-back state: Start stops walking, disables actions and backs 0.6 units along +z at
 * StealthSpeed while facing 180; in shadow it waits for ReturnFromShadow or a click, walks back to
 * the start spot, then goes to Move if a remembered click starts a new path, else to Idle.
 */
using UnityEngine;

public class SellerioStepBack : SellerioState
{
	private const float StepBackDistance = 0.6f;

	protected enum StepBackState
	{
		SteppingBack,
		InShadow,
		Returning
	}

	[SerializeThis]
	protected StepBackState state;
	[SerializeThis]
	protected Vector3 returnPosition;
	[SerializeThis]
	protected Vector3? clickedPos;

	public SellerioStepBack() : this(null) { }
	public SellerioStepBack(Sellerio machine) : base(machine) { }

	public override void Start()
	{
		clickedPos = null;
		returnPosition = Machine.CachedTransform.position;
		Machine.ActionEnabled = false;
		Machine.Movement.Stop();
		Machine.AnimMoving = false;
		Machine.AnimMovingBack = true;
		Machine.Rotation.RotateTo(180, RotationType.ShortestPath);
		state = StepBackState.SteppingBack;
	}

	public override void Execute()
	{
		if (state == StepBackState.SteppingBack) {
			// The target stays fixed to the start spot: starting at (2, 0, 0) it is (2, 0, 0.6),
			// reached after 0.6 / StealthSpeed seconds.
			Vector3 target = returnPosition + Vector3.forward * StepBackDistance;
			Machine.CachedTransform.position = Vector3.MoveTowards(Machine.CachedTransform.position, target, Machine.StealthSpeed * Time.deltaTime);
			// An exact comparison is enough, since MoveTowards returns the target itself on the
			// last step.
			if (Machine.CachedTransform.position == target) {
				Machine.AnimMovingBack = false;
				state = StepBackState.InShadow;
			}
		} else if (state == StepBackState.Returning && Machine.Movement.State == MovementState.Stopped) {
			if (clickedPos.HasValue && MoveOnClick(clickedPos.Value))
				Machine.ChangeState(Machine.GetState<SellerioMove>());
			else
				Machine.ChangeState(Machine.GetState<SellerioIdle>());
		}
	}

	public override void Stop()
	{
		Machine.AnimMovingBack = false;
		Machine.ActionEnabled = true;
	}

	public override void ReturnFromShadow()
	{
		// A second click while returning only updates clickedPos; the walk back is not restarted.
		if (state == StepBackState.Returning)
			return;

		Machine.AnimMovingBack = false;
		Machine.AnimMoving = true;
		Machine.Movement.MoveTo(returnPosition, RotationType.Through180, true);
		state = StepBackState.Returning;
	}

	public override void Clicked(Vector3 pos)
	{
		clickedPos = pos;
		ReturnFromShadow();
	}

	public override void DoubleClicked(Vector3 pos)
	{
		Clicked(pos);
	}
}
