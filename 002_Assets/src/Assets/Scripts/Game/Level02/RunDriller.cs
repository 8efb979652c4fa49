/*
 * Scripts the drill escape. When triggered, it puts the active Sellerio into a jump-only run
 * toward x=110 and starts the driller along a fixed route. The component is then enabled so Update
 * can step through its numbered stages. The last stages drop the driller and tip the falling
 * bridge until it falls under physics, and then the component disables itself again. The stage,
 * the timer and the enabled flag are serialized so a loaded level resumes mid-sequence.
 */
using UnityEngine;

public class RunDriller : Triggerable
{
	[SerializeField]
	protected DrillerShot3 Driller;

	[SerializeField]
	protected Transform FallingBridge;

	[SerializeThis]
	protected int state;

	[SerializeThis]
	protected float time;

	[SerializeThis]
	protected bool componentEnabled = true;

	/// <summary>
	/// Stores the enabled flag in a serialized field as well, so OnDeserialized can restore
	/// base.enabled after a load.
	/// </summary>
	protected bool ComponentEnabled
	{
		get
		{
			return componentEnabled;
		}
		set
		{
			componentEnabled = value;
			base.enabled = value;
		}
	}

	private void Start()
	{
		if (!this.IsBeingDeserialized())
		{
			// Update stays off until DoTrigger turns it on.
			ComponentEnabled = false;
		}
	}

	private void OnDeserialized()
	{
		base.enabled = componentEnabled;
	}

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		Sellerio activeSellerio = Singleton<GameManager>.Instance.ActiveSellerio;
		activeSellerio.DisplayIcon = false;
		activeSellerio.StealthMode = false;
		activeSellerio.Controllable = Sellerio.ControlFlags.Jumping;
		activeSellerio.DragMode = Sellerio.SellerioDragMode.Jumping;
		activeSellerio.ChangeState(activeSellerio.GetState<SellerioMove>());
		activeSellerio.Movement.MoveTo(new Vector3(110f, 10f, 0f), RotationType.Through180, true);
		Driller.LightsEnabled = true;
		Driller.StartDrilling();
		Driller.MoveTo(new Vector3(-27f, 10f, 2.4f));
		state = 0;
		time = 0f;
		ComponentEnabled = true;
		return true;
	}

	private void Update()
	{
		if (LevelSerializer.IsDeserializing)
		{
			return;
		}
		// Stages 0 to 2 each wait for the driller to finish its current move before issuing the
		// next waypoint. Stage 3 waits until both the driller and the Sellerio have passed their x
		// thresholds.
		switch (state)
		{
		case 0:
			if (!Driller.Moving)
			{
				Driller.MoveTo(new Vector3(20f, 10f, 2.4f));
				state++;
			}
			break;
		case 1:
			if (!Driller.Moving)
			{
				Driller.MoveTo(new Vector3(22f, 10f, 0.6f));
				state++;
			}
			break;
		case 2:
			if (!Driller.Moving)
			{
				Driller.MoveTo(new Vector3(96f, 10f, 0f));
				state++;
			}
			break;
		case 3:
			if (Driller.CachedTransform.position.x >= 95f && Singleton<GameManager>.Instance.ActiveSellerio.CachedTransform.position.x >= 100f)
			{
				Driller.CachedRigidbody.useGravity = true;
				Driller.CachedRigidbody.constraints = RigidbodyConstraints.None;
				Singleton<GameManager>.Instance.ActiveCamera.SetTarget(new Vector3(95f, 11f, 1f));
				time = 0f;
				state++;
				// Falls straight into stage 4, so the bridge starts tipping in the same frame that
				// the driller is released.
				goto case 4;
			}
			break;
		case 4:
			time += Time.deltaTime;
			// At 60 degrees per second for about 0.2 s, the bridge tips about 12 degrees before
			// stage 5 takes over.
			FallingBridge.Rotate(60f * Time.deltaTime, 0f, 0f);
			if (!(time < 0.2f))
			{
				time = 0f;
				state++;
			}
			break;
		case 5:
			time += Time.deltaTime;
			if (time >= 0.8f)
			{
				Rigidbody rigidbody = FallingBridge.rigidbody;
				rigidbody.isKinematic = false;
				rigidbody.useGravity = true;
				// Once the bridge is left to physics, the sequence is complete and Update stops
				// running.
				ComponentEnabled = false;
			}
			break;
		}
	}
}
