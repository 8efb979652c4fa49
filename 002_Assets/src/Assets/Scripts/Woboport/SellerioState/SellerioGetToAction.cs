/*
 * Walks the character to the current action's position and starts the action on arrival. Start
 * falls back to idle when there is no action or no path, turns on stealth if the action asks for
 * it, and uses a single direct move when the path is one step that reaches the target. Execute
 * waits for movement to stop, then accepts the arrival within 0.2 units in the XZ plane and 0.5 in
 * height; otherwise it drops the action and idles.
 */
using UnityEngine;

public class SellerioGetToAction : SellerioMove
{
	public SellerioGetToAction() : this(null) { }
	public SellerioGetToAction(Sellerio machine) : base(machine) {}

	private const float TargetDistanceTolerance = 0.2f;
	/// <summary>
	/// The squared value lets the arrival check compare against SqrMagnitude without taking a
	/// square root.
	/// </summary>
	private const float TargetDistanceToleranceSqr = TargetDistanceTolerance * TargetDistanceTolerance;
	private const float TargetHeightTolerance = 0.5f;

	[SerializeThis]
	protected Vector3 actionPosition;

	public override void Start()
	{
		if (Machine.CurrentAction == null) {
			Machine.ChangeState(Machine.GetState<SellerioIdle>());
			return;
		}

		actionPosition = Machine.CurrentAction.GetActionPosition(Machine);

		PathResult result = PrepareMovePath(actionPosition);
		if (result.Path == null || result.Path.Count == 0) {
			Machine.ChangeState(Machine.GetState<SellerioIdle>());
			return;
		}

		if (Machine.CurrentAction.MoveToActionInStealth) {
			Machine.StealthMode = true;
		}

		if (result.Path.Count == 1 && result.LeadsToTarget) {
			// actionPosition is replaced with the step's destination at the current z, so the
			// arrival check measures against the point this move heads for.
			actionPosition = result.Path[0].Destination.SetZ(Machine.CachedTransform.position.z);
			Machine.Movement.MoveTo(actionPosition, RotationType.Through180, true);
		} else {
			Machine.Movement.MoveToPath(result.Path, RotationType.Through180);
		}

		Machine.ActionEnabled = true;
		Machine.AnimMoving = true;
		GameManager.Instance.HoldGamepadMovement = true;
	}

	public override void Execute()
	{
		if (Machine.Movement.State != MovementState.Stopped)
			return;

		float heightDelta = Mathf.Abs(Machine.CachedTransform.position.y - actionPosition.y);
		// Example: being 0.15 off in x and 0.1 off in z gives 0.0325, which is under 0.04, so it
		// counts as arrived if the height is also within 0.5.
		float posDeltaSqr = Vector2.SqrMagnitude(Machine.CachedTransform.position.Vec2XZ() - actionPosition.Vec2XZ());
		if (heightDelta > TargetHeightTolerance || posDeltaSqr > TargetDistanceToleranceSqr) {
			if (Machine.CurrentAction != null) {
				Machine.CurrentAction.HideMarker();
				Machine.CurrentAction = null;
			}

			Machine.AnimMoving = false;
			Machine.ChangeState(Machine.GetState<SellerioIdle>());
		} else {
			Machine.ExecuteCurrentAction();
		}
	}

	protected override void MovementChanged()
	{
		if (Machine.CurrentAction != null) {
			Machine.CurrentAction.HideMarker();
		}
	}

	public override void Stop() { }

	public override void DraggedUp(TKSwipeDirection direction)
	{
		if (Machine.CurrentAction != null) {
			Machine.CurrentAction.HideMarker();
			Machine.CurrentAction = null;
		}

		// Drops the action, switches to the plain move state and hands the same drag on, so the
		// move state reacts to it at once.
		Machine.ChangeState(Machine.GetState<SellerioMove>());
		Machine.CurrentState.DraggedUp(direction);
	}

	public override void DraggedDown(TKSwipeDirection direction) { }
}
