/*
 * Button-press action: StartAction clears the flags, faces rotation 0 and sets the animation flag;
 * DoAction follows layer 0 of the Animator, fires the target's DoAction once at ActionTime and
 * stops at 0.94; StopAction clears the flag and the sounds. Subclasses change the flag, the state
 * hash, the timing and the stand spot.
 */
using UnityEngine;

public class SellerioPushButton : SellerioActionWithMove
{
	[SerializeThis]
	protected bool actionDone;
	/// <summary>
	/// Until the button state has been seen, any other Animator state means the switch has not
	/// happened yet, so it does not end the action.
	/// </summary>
	[SerializeThis]
	protected bool animationStarted;

	public SellerioPushButton() : this(null) { }
	public SellerioPushButton(Sellerio machine) : base(machine) { }

	protected virtual int AnimState { get { return Machine.AnimStateButton; } }

	protected virtual float ActionTime { get { return 0.55f; } }

	protected virtual void SetAnimation(bool on)
	{
		Machine.AnimButton = on;
	}

	public override void Start()
	{
		base.Start();
		if (Machine.CurrentState != this)
			return;

		ZoomCamera();
		if (Machine.AudioConsoleTyping != null)
			Machine.AudioConsoleTyping.Play();
		OnAfterStart();
	}

	protected virtual void OnAfterStart() { }

	protected override void StartAction()
	{
		actionDone = false;
		animationStarted = false;
		Machine.AnimMoving = false;
		Machine.Rotation.RotateTo(0, RotationType.ShortestPath);
		SetAnimation(true);
	}

	protected override void DoAction()
	{
		AnimatorStateInfo animState = Machine.Animator.GetCurrentAnimatorStateInfo(0);
		if (animState.nameHash != AnimState) {
			if (animationStarted)
				StopAction();
			return;
		}

		animationStarted = true;
		if (!actionDone && animState.normalizedTime >= ActionTime) {
			actionDone = true;
			Machine.CurrentAction.DoAction();
		}
		if (animState.normalizedTime >= 0.94f)
			StopAction();
	}

	protected override void StopAction()
	{
		SetAnimation(false);
		Machine.StopSounds();
		base.StopAction();
	}

	protected override Vector3 ActionPosition {
		get { return Machine.CurrentAction.CachedTransform.position - Vector3.forward; }
	}
}
