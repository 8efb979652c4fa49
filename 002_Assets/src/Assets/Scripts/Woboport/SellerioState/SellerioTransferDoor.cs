/*
 * Door transfer action run as a sequence: open the door, walk in to HideOffset along z, close it,
 * then either raise ExitEnteredEvent or appear behind the target door, open it and end the action.
 * IsFollowable turns false once the action phase passes Opening.
 */
using UnityEngine;

public class SellerioTransferDoor : SellerioActionWithMove
{
	protected enum TransferState
	{
		Opening,
		Entering,
		Closing,
		LeftLevel,
		Arriving
	}

	[SerializeThis]
	protected TransferDoor door;
	[SerializeThis]
	protected TransferState transferState;

	public SellerioTransferDoor() : this(null) { }
	public SellerioTransferDoor(Sellerio machine) : base(machine) { }

	public override bool IsFollowable {
		get { return state != SellerioActionWithMoveState.Action || transferState == TransferState.Opening; }
	}

	protected override void StartAction()
	{
		door = (TransferDoor)Machine.CurrentAction;
		Machine.AnimMoving = false;
		OpenDoor(true);
		transferState = TransferState.Opening;
	}

	protected override void DoAction()
	{
		switch (transferState) {
		case TransferState.Opening:
			if (!DoorIs(true))
				return;
			Machine.AnimMoving = true;
			Machine.Movement.MoveTo(door.CachedTransform.position + Vector3.forward * door.HideOffset, RotationType.Through0, true);
			transferState = TransferState.Entering;
			break;
		case TransferState.Entering:
			if (Machine.Movement.State != MovementState.Stopped)
				return;
			Machine.AnimMoving = false;
			OpenDoor(false);
			transferState = TransferState.Closing;
			break;
		case TransferState.Closing:
			if (!DoorIs(false))
				return;
			// A one-time door is disabled only after it has shut behind the character.
			if (door.OneTimeUse)
				door.ActionEnabled = false;
			// DoAction has no case for LeftLevel, so after the event is raised the action stays in
			// that state and nothing here stops it.
			if (door.IsLevelExit || door.TargetDoor == null) {
				transferState = TransferState.LeftLevel;
				EventManager.FireEvent(new ExitEnteredEvent(door, Machine));
				return;
			}
			// From here on, door means the target door, so OpenDoor, DoorIs and Stop all act on
			// it.
			door = door.TargetDoor;
			Machine.CachedTransform.position = door.CachedTransform.position + Vector3.forward * door.HideOffset;
			Machine.Rotation.RotateTo(180, RotationType.ShortestPath);
			returnPosition = new Vector3(door.CachedTransform.position.x, door.CachedTransform.position.y, 0f);
			OpenDoor(true);
			transferState = TransferState.Arriving;
			break;
		case TransferState.Arriving:
			if (DoorIs(true))
				StopAction();
			break;
		}
	}

	public override void Stop()
	{
		// Leaving during the walk back after arriving closes the target door again.
		if (state == SellerioActionWithMoveState.MoveBack && transferState == TransferState.Arriving)
			OpenDoor(false);
		base.Stop();
	}

	private void OpenDoor(bool open)
	{
		// With no Door part, opening and closing are skipped and DoorIs reports success, so each
		// wait passes at once.
		if (door.Door == null)
			return;
		if (open)
			door.Door.Open();
		else
			door.Door.Close();
	}

	private bool DoorIs(bool open)
	{
		return door.Door == null || (open ? door.Door.IsOpen : door.Door.IsClosed);
	}

	protected override Vector3 ActionPosition {
		get { return Machine.CurrentAction.GetActionPosition(Machine); }
	}
}
