/*
 * A button-push action that fires its effect at 55 percent of the button animation. A
 * HackingFinished event, or a click during the action stage when the proxy allows it, cancels
 * hacking through the proxy and ends the action. The event handler is registered in Start and
 * removed in Stop, OnDestroy and on cancel.
 */
using UnityEngine;
using Assets.Scripts.Triggers;

public class SellerioHacking : SellerioPushButton
{
	[SerializeThis]
	TriggerableHackingProxy proxy;

	public SellerioHacking() : this(null) {}
	public SellerioHacking(Sellerio machine) : base(machine) {}

	public override void Start()
	{
		base.Start();
		EventManager.Register<HackingFinished>(HackingFinished);
		proxy = ((PushButtonHacking)Machine.CurrentAction).HackingProxy;
	}

	public override void Stop()
	{
		EventManager.Unregister<HackingFinished>(HackingFinished);
		base.Stop();
	}
	
	public override void OnDestroy()
	{
		EventManager.Unregister<HackingFinished>(HackingFinished);
	}

	protected override void DoAction()
	{
		AnimatorStateInfo animState = Machine.Animator.GetCurrentAnimatorStateInfo(0);
		// actionDone stops a second trigger while normalizedTime stays above 0.55. Example: the
		// first frame at 0.6 fires the action and later frames skip it.
		if (!actionDone && animState.nameHash == Machine.AnimStateButton && animState.normalizedTime >= 0.55f)
		{
			actionDone = true;
			Machine.CurrentAction.DoAction();
		}
	}

	private void CancelHacking()
	{
		proxy.CancelHacking();
		Machine.AnimButton = false;
		EventManager.Unregister<HackingFinished>(HackingFinished);
		StopAction();
	}

	public override void Clicked(Vector3 pos)
	{
		// Clicks made during the approach walk, or when the proxy disallows them, are ignored.
		if (state != SellerioActionWithMoveState.Action)
			return;

		if (!proxy.CancelByClick)
			return;

		CancelHacking();
	}

	private void HackingFinished(HackingFinished data)
	{
		CancelHacking();
	}
}
