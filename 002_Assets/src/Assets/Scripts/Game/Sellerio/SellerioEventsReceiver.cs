/*
 * Re-raises each of three private step callbacks as a C# event, with this object as sender, and
 * skips any event that has no subscriber.
 */
using System;

public class SellerioEventsReceiver : GameBaseBehaviour
{
	public event EventHandler Step;
	public event EventHandler StepLeft;
	public event EventHandler StepRight;

	void Sellerio_Step()
	{
		if (Step != null)
			Step(this, EventArgs.Empty);
	}

	void Sellerio_StepLeft()
	{
		if (StepLeft != null)
			StepLeft(this, EventArgs.Empty);
	}

	void Sellerio_StepRight()
	{
		if (StepRight != null)
			StepRight(this, EventArgs.Empty);
	}
}
