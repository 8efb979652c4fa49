/*
 * A Sellerio state for climbing a ladder. StartAction picks a target floor and switches to the
 * ladder animation with gravity off. DoAction moves the height toward that floor each frame, and
 * reaching it or calling Stop leaves the ladder and turns gravity back on.
 */
using UnityEngine;

public class SellerioLadder : SellerioActionWithMove
{
	private const float ClimbSpeed = 1.5f;

	[SerializeThis]
	protected Ladder ladder;
	[SerializeThis]
	public int TargetFloor { get; set; }

	public SellerioLadder() : this(null) { }
	public SellerioLadder(Sellerio machine) : base(machine)
	{
		TargetFloor = -1;
	}

	public override bool IsFollowable {
		get { return state != SellerioActionWithMoveState.Action; }
	}

	protected override void StartAction()
	{
		ladder = (Ladder)Machine.CurrentAction;
		int floor = ladder.GetFloor(Machine.CachedTransform.position);
		// An unset, invalid or current floor picks an end instead: from floor 0 it goes to the
		// top, from any other floor to 0. For example, with three floors and standing at 1, the
		// target is 0.
		if (TargetFloor < 0 || TargetFloor >= ladder.Floors.Length || TargetFloor == floor)
			TargetFloor = floor == 0 ? ladder.Floors.Length - 1 : 0;

		Machine.AnimMoving = false;
		Machine.AnimLadder = true;
		Machine.Rotation.RotateTo(0, RotationType.ShortestPath);
		Machine.Movement.GravityEnabled = false;
	}

	protected override void DoAction()
	{
		Vector3 pos = Machine.CachedTransform.position;
		Vector3 target = ladder.Floors[TargetFloor].position;
		Machine.AnimLadderMovement = target.y > pos.y ? 1 : -1;
		// Only the height moves, at 1.5 units per second, and MoveTowards lands exactly on
		// target.y.
		pos.y = Mathf.MoveTowards(pos.y, target.y, ClimbSpeed * Time.deltaTime);
		Machine.CachedTransform.position = pos;
		if (pos.y != target.y)
			return;

		LeaveLadder();
		returnPosition = new Vector3(target.x, target.y, 0f);
		StopAction();
	}

	public override void Stop()
	{
		LeaveLadder();
		base.Stop();
	}

	private void LeaveLadder()
	{
		// Resetting the floor to -1 makes the next climb choose its target again.
		TargetFloor = -1;
		Machine.AnimLadderMovement = 0;
		Machine.AnimLadder = false;
		Machine.Movement.GravityEnabled = true;
	}

	protected override Vector3 ActionPosition {
		get {
			Ladder action = (Ladder)Machine.CurrentAction;
			return action.Floors[action.GetFloor(Machine.CachedTransform.position)].position;
		}
	}
}
