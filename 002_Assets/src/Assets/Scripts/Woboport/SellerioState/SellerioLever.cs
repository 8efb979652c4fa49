/// <summary>
/// A push-button state for ground levers. The lever's switch state when the animation starts picks
/// the left or right animation, and the action lasts 0.25 seconds.
/// </summary>
public class SellerioLever : SellerioPushButton
{
	[SerializeThis]
	protected bool leverLeft;

	public SellerioLever() : this(null) { }
	public SellerioLever(Sellerio machine) : base(machine) { }

	protected override int AnimState {
		get { return leverLeft ? Machine.AnimStateLeverGroundLeft : Machine.AnimStateLeverGroundRight; }
	}

	protected override float ActionTime { get { return 0.25f; } }

	protected override void SetAnimation(bool on)
	{
		if (on)
			leverLeft = ((Lever)Machine.CurrentAction).SwitchState;
		Machine.AnimLeverGroundLeft = on && leverLeft;
		Machine.AnimLeverGroundRight = on && !leverLeft;
	}
}
