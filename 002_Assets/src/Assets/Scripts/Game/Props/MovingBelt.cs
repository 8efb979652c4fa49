/*
 * Runs a conveyor belt that starts or stops when triggered and tells every MovedByBelt resting on
 * it through BeltChanged. If slowAfter is positive, the belt slows once after running that many
 * seconds in total. It halves both its push direction and its texture scroll rate. Restoring a
 * save reapplies the texture animation, which this class does not store itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingBelt : Triggerable
{
	private const float SlowDownRate = 0.5f;

	public bool InitialRunning = true;

	public AudioSource RunningBeltAudio;

	[SerializeThis]
	public Vector3 direction;

	[SerializeThis]
	private bool running;

	private List<MovedByBelt> affectedObjects;

	[SerializeField]
	private AnimatedUVs animatedUvs;

	[SerializeField]
	private float slowAfter;

	[SerializeThis]
	private float time;

	[SerializeThis]
	private bool isSlow;

	public bool Running
	{
		get
		{
			return running;
		}
	}

	private void Start()
	{
		// The list of riders is made here, before any rider can register on collision.
		affectedObjects = new List<MovedByBelt>();
		if (!this.IsBeingDeserialized())
		{
			isSlow = false;
			time = 0f;
			running = InitialRunning;
			base.TriggerState = (running ? 1 : 0);
		}
	}

	private void OnDeserialized()
	{
		if (animatedUvs != null)
		{
			animatedUvs.InfiniteAnimation = running;
			if (isSlow)
			{
				// isSlow is saved, but the scroll rate is held by the animator, so the halving is
				// applied again after a restore.
				animatedUvs.uvAnimationRate *= SlowDownRate;
			}
		}
	}

	protected void OnBeltChanged()
	{
		for (int i = 0; i < affectedObjects.Count; i++)
		{
			affectedObjects[i].BeltChanged();
		}
	}

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		// Trigger state 0 stops a running belt and 1 starts a stopped one. Other requests change
		// nothing, yet still count as handled.
		if ((triggerState == 0 && running) || (triggerState == 1 && !running))
		{
			running = !running;
			if (animatedUvs != null)
			{
				animatedUvs.InfiniteAnimation = running;
			}
			if (RunningBeltAudio != null && running)
			{
				RunningBeltAudio.Play();
			}
			else if (RunningBeltAudio != null && !running)
			{
				RunningBeltAudio.Stop();
			}
			OnBeltChanged();
		}
		return true;
	}

	public void AddObject(MovedByBelt affectedObject)
	{
		affectedObjects.Add(affectedObject);
	}

	public void RemoveObject(MovedByBelt affectedObject)
	{
		affectedObjects.Remove(affectedObject);
	}

	private void Update()
	{
		if (LevelSerializer.IsDeserializing || !running)
		{
			return;
		}
		if (slowAfter > 0f && !isSlow)
		{
			// Running time adds up only while the belt runs, so stopping pauses the slowdown
			// countdown.
			time += Time.deltaTime;
			if (time >= slowAfter)
			{
				isSlow = true;
				// This happens once, since isSlow blocks repeats. A direction of (2,0,0) becomes
				// (1,0,0), and riders are told at once.
				direction *= SlowDownRate;
				if (animatedUvs != null)
				{
					animatedUvs.uvAnimationRate *= SlowDownRate;
				}
				OnBeltChanged();
			}
		}
	}
}
