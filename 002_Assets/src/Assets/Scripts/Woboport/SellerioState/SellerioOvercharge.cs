using UnityEngine;

/// <summary>
/// Overcharges a charger while a catcher sits in it: sneaks to the charger's console on the side the catchers
/// don't use (they walk in from the right) and works it like a push button; the charger's action starts the overcharge.
/// </summary>
public class SellerioOvercharge : SellerioPushButton
{
	public SellerioOvercharge() : this(null) { }
	public SellerioOvercharge(Sellerio machine) : base(machine) { }

	protected override Vector3 ActionPosition {
		get {
			Vector3 pos = Machine.CurrentAction.CachedTransform.position;
			return new Vector3(pos.x - 1f, pos.y, 0f);
		}
	}
}
