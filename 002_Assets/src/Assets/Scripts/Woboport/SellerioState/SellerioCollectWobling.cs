/*
 * A button-push action that silences other sounds when it starts and plays AudioSavingWobling if
 * that clip is assigned. The character stands half a unit from the target along negative z.
 */
using UnityEngine;

public class SellerioCollectWobling : SellerioPushButton
{
	public SellerioCollectWobling() : this(null) { }
	public SellerioCollectWobling(Sellerio machine) : base(machine) {}

	protected override void OnAfterStart()
	{
		Machine.StopSounds();
		if (Machine.AudioSavingWobling != null)
			Machine.AudioSavingWobling.Play();
	}

	protected override Vector3 ActionPosition {
		get { return Machine.CurrentAction.CachedTransform.position.Add(0, 0, -0.5f); }
	}
}
