/*
 * Each trigger flips the assigned lift's enabled state, whatever the trigger state is. Without a
 * lift it does nothing but still reports success.
 */
using UnityEngine;

public class LiftToggler : Triggerable
{
	public Lift Lift;

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		if (Lift != null)
		{
			Lift.IsEnabled = !Lift.IsEnabled;
		}
		return true;
	}
}
