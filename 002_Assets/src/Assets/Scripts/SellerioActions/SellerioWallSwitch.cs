/*
 * Drives a lever-pulling action: StartAction picks the lever-down or lever-up animation from the
 * switch's current state, then DoAction polls the animator. The switch fires once when that clip
 * passes a quarter of its length. The action stops when the clip nears its end or the animator
 * leaves that state after entering it.
 */
using UnityEngine;

public class SellerioWallSwitch : SellerioActionWithMove
{
	[SerializeThis]
	protected WallSwitch wallSwitch;

	[SerializeThis]
	int stateHash;
	[SerializeThis]
	protected bool actionDone;
	[SerializeThis]
	protected bool animationStarted;
	[SerializeThis]
	protected bool animationFinished;

	public SellerioWallSwitch() : this(null)
	{
	}
	
	public SellerioWallSwitch(Sellerio machine) : base(machine)
	{
	}

	public override void Start()
	{
		base.Start();

		ZoomCamera(2.5f);
	}
	
	protected override void StartAction()
	{
		actionDone = false;
		animationStarted = false;
		animationFinished = false;

		wallSwitch = Machine.CurrentAction as WallSwitch;

		// A switch that is on is pulled down, otherwise up; stateHash records which clip to watch.
		if (wallSwitch.SwitchState)
		{
			Machine.AnimLeverDown = true;
			stateHash = Machine.AnimStateLeverDown;
		}
		else
		{
			Machine.AnimLeverUp = true;
			stateHash = Machine.AnimStateLeverUp;
		}
	}

	protected override void DoAction()
	{
		var animState = Machine.Animator.GetCurrentAnimatorStateInfo(0);
		if (!actionDone)
		{
			if (animState.nameHash == stateHash)
			{
				if (animState.normalizedTime >= 0.25f)
				{
					// The flag keeps later frames past 0.25 from firing the switch again.
					actionDone = true;
					wallSwitch.DoAction();
				}
			}
		}

		if (!animationStarted)
		{
			if (animState.nameHash == stateHash)
			{
				animationStarted = true;
			}
		}

		if (animationStarted && !animationFinished)
		{
			if (animState.nameHash == stateHash)
			{
				if (animState.normalizedTime >= 0.94f)
				{
					animationFinished = true;
				}
			}
			else
			{
				// After the clip has started, leaving its state counts as finished.
				animationFinished = true;
			}
		}

		if (animationFinished)
		{
			StopAction();
		}
	}

	protected override void StopAction()
	{
		// Both flags are cleared whichever one StartAction set.
		Machine.AnimLeverDown = false;
		Machine.AnimLeverUp = false;

		base.StopAction();
	}

	/// <summary>
	/// The target spot is one unit along world forward from the current action's position.
	/// </summary>
	protected override Vector3 ActionPosition { get { return Machine.CurrentAction.CachedTransform.position + Vector3.forward; } }
}
