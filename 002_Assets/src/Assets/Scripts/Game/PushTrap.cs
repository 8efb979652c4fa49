/*
 * Pushes this object 3.5 units along local -Z in 0.2 s when triggered, then eases it back over 1.5
 * s in FixedUpdate. The trigger stays disabled for the whole 1.7 s, so repeated triggers during
 * the motion are refused.
 */
using UnityEngine;

public class PushTrap : Triggerable
{
	private const float PushTime = 0.2f;
	private const float ReturnTime = 1.5f;
	private const float AnimTime = PushTime + ReturnTime;

	private Vector3 origPosition;
	private Vector3 pushPosition;
	private float time;
	private bool moving;

	void Start()
	{
		this.origPosition = this.CachedTransform.localPosition;
		this.pushPosition = this.origPosition - new Vector3(0f, 0f, 3.5f);
	}

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		if (this.TriggerEnabled)
		{
			this.TriggerEnabled = false;
			this.time = 0f;
			this.moving = true;
			return true;
		}

		return false;
	}

	void FixedUpdate()
	{
		if (!this.moving) return;

		this.time += Time.fixedDeltaTime;
		if (this.time >= AnimTime)
		{
			this.CachedTransform.localPosition = this.origPosition;
			this.moving = false;
			this.TriggerEnabled = true;
		}
		else if (this.time >= PushTime)
		{
			// Return phase: at time 0.95 this gives (0.95 - 0.2) / 1.5 = 0.5, halfway back.
			float pos = (this.time - PushTime) / ReturnTime;
			this.CachedTransform.localPosition = Vector3.Lerp(this.pushPosition, this.origPosition, pos);
		}
		else
		{
			float pos = this.time / PushTime;
			this.CachedTransform.localPosition = Vector3.Lerp(this.origPosition, this.pushPosition, pos);
		}
	}
}
