/*
 * When triggered, adds jumping to the active Sellerio's control flags and keeps any flags it
 * already has.
 */
using UnityEngine;

public class EnableSellerioJumping : Triggerable
{
	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		Sellerio activeSellerio = Singleton<GameManager>.Instance.ActiveSellerio;
		activeSellerio.Controllable |= Sellerio.ControlFlags.Jumping;
		return true;
	}
}
