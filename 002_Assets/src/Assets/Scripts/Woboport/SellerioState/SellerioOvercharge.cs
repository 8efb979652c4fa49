/*
 * Push-button action whose stand spot is one unit left of the target, on the z = 0 plane.
 */
using UnityEngine;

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
