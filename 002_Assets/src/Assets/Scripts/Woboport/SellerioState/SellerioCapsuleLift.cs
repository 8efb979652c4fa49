/*
 * Runs the character through a capsule lift ride as a small stage machine. Once the character
 * reaches the lift, it faces the lift, moves the camera close and shows the floor buttons. The
 * lift's MoveStarted and MoveFinished events then step the stage from FloorSelection to Move to
 * Finished, and the door opens at the end. ExitLift restores the camera, detaches the handlers and
 * ends the action. Handlers are attached in Start and again after loading, because the lift
 * reference is one of the saved fields but the subscriptions are not.
 */
using UnityEngine;

public class SellerioCapsuleLift : SellerioActionWithMove, ISellerioActionState
{
	/// <summary>
	/// Only FloorSelection, Move and Finished are checked by the handlers; MovingIn is set in Start
	/// and replaced once the floor buttons appear.
	/// </summary>
	protected enum SellerioCapsuleLiftState
	{
		MovingIn,
		FloorSelection,
		Move,
		Finished,
	}

	[SerializeThis]
	protected CapsuleLift lift;
	[SerializeThis]
	protected SellerioCapsuleLiftState liftState;
	[SerializeThis]
	public int TargetFloor { get; set; }

	public SellerioCapsuleLift() : this(null) { }
	public SellerioCapsuleLift(Sellerio machine) : base(machine) {}

	public override bool IsFollowable {
		get { return false; }
	}

	public override void Start()
	{
		base.Start();

		liftState = SellerioCapsuleLiftState.MovingIn;
		// The current action must be a CapsuleLift here; any other type makes this cast throw.
		lift = (CapsuleLift)Machine.CurrentAction;
		RegisterEvents();
	}

	public override void OnDeserialized()
	{
		RegisterEvents();
	}

	protected void RegisterEvents()
	{
		lift.MoveStarted += liftMoveStarted;
		lift.MoveFinished += liftMoveFinished;
		lift.ExitLift += liftExitLift;
	}

	protected void UnregisterEvents()
	{
		lift.MoveStarted -= liftMoveStarted;
		lift.MoveFinished -= liftMoveFinished;
		lift.ExitLift -= liftExitLift;
	}

	protected override void StartAction()
	{
		Machine.AnimMoving = false;
		Machine.Rotation.RotateTo(180, RotationType.ShortestPath);

		lift.HideMarker();
		ShowFloorSelection();
	}

	void ShowFloorSelection()
	{
		SpringCamera camera = GameManager.Instance.ActiveCamera;
		// The infinite duration keeps this camera target until SetTempTarget(null, 0) clears it,
		// which happens when the lift starts moving, when the character exits, or when the
		// selection is cancelled.
		camera.SetTempTarget(camera.Target, new Vector3(0, 0.6f, 0), float.PositiveInfinity);
		camera.SetTempRotation(camera.Yaw, camera.Pitch);
		camera.SetTempDistance(5);

		liftState = SellerioCapsuleLiftState.FloorSelection;
		lift.ShowFloorButtons();
	}

	/// <summary>
	/// After a ride has Finished and the door is open, the floor buttons are shown again.
	/// ShowFloorSelection moves the stage back to FloorSelection, so this check passes once per
	/// ride.
	/// </summary>
	protected override void DoAction()
	{
		if (liftState != SellerioCapsuleLiftState.Finished)
			return;

		if (!lift.DoorOpen)
			return;

		ShowFloorSelection();
	}

	protected void liftMoveStarted(object sender, System.EventArgs e)
	{
		// A lift move that does not come from floor selection leaves the stage and camera alone.
		if (liftState == SellerioCapsuleLiftState.FloorSelection) {
			liftState = SellerioCapsuleLiftState.Move;
			GameManager.Instance.ActiveCamera.SetTempTarget(null, 0);
		}
	}

	protected void liftMoveFinished(object sender, System.EventArgs e)
	{
		if (liftState == SellerioCapsuleLiftState.Move) {
			liftState = SellerioCapsuleLiftState.Finished;
			lift.OpenDoor();
		}
	}

	protected void liftExitLift(object sender, System.EventArgs e)
	{
		GameManager.Instance.ActiveCamera.SetTempTarget(null, 0);

		UnregisterEvents();
		Machine.AnimMoving = true;
		StopAction();
	}

	protected override Vector3 ActionPosition {
		// The character stands 0.3 units from the lift along negative z.
		get { return Machine.CurrentAction.CachedTransform.position - new Vector3(0, 0, 0.3f); }
	}

	#region ISellerioActionState implementation
	/// <summary>
	/// New action data during floor selection cancels it: the buttons are hidden and the stage
	/// jumps straight to Finished with the door opening.
	/// </summary>
	public void NewActionData(SellerioActionData data)
	{
		if (liftState == SellerioCapsuleLiftState.FloorSelection) {
			GameManager.Instance.ActiveCamera.SetTempTarget(null, 0);
			lift.HideFloorButtons();
			
			liftState = SellerioCapsuleLiftState.Finished;
			lift.OpenDoor();
		}
	}
	#endregion
}
