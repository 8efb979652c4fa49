/// <summary>
/// Push-button action using the steam-tap animation flag and state hash instead of the button's.
/// </summary>
public class SellerioSteamTap : SellerioPushButton
{
	public SellerioSteamTap() : this(null) { }
	public SellerioSteamTap(Sellerio machine) : base(machine) { }

	protected override int AnimState { get { return Machine.AnimStateSteamTap; } }

	protected override void SetAnimation(bool on)
	{
		Machine.AnimSteamTap = on;
	}
}
