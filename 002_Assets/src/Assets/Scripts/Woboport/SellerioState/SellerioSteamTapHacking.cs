/*
 * Hacking variant using the steam-tap animation flag and state hash; this DoAction fires the
 * target once at ActionTime but does not stop the action itself.
 */
using UnityEngine;

public class SellerioSteamTapHacking : SellerioHacking
{
	public SellerioSteamTapHacking() : this(null) { }
	public SellerioSteamTapHacking(Sellerio machine) : base(machine) { }

	protected override int AnimState { get { return Machine.AnimStateSteamTap; } }

	protected override void SetAnimation(bool on)
	{
		Machine.AnimSteamTap = on;
	}

	protected override void DoAction()
	{
		AnimatorStateInfo animState = Machine.Animator.GetCurrentAnimatorStateInfo(0);
		if (!actionDone && animState.nameHash == AnimState && animState.normalizedTime >= ActionTime) {
			actionDone = true;
			Machine.CurrentAction.DoAction();
		}
	}
}
