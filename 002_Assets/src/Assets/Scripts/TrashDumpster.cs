/*
 * Spawns objects from an ObjectsPool at its own position at random intervals. It does so while
 * enabled and, when controlledByBridge is set, only while BridgeOpen is true. Each object gets its
 * velocities cleared and either a random, right-angle or zero rotation. It can also have its
 * DynamicPathFinderObject deactivated before the object is activated. Triggers set isEnabled from
 * the trigger state.
 */
using System;
using UnityEngine;

public class TrashDumpster : Triggerable
{
	[SerializeField]
	private ObjectsPool objectsPool;

	[SerializeField]
	private bool pathfinderDisabled;

	[SerializeField]
	private float minInterval = 0.5f;

	[SerializeField]
	private float maxInterval = 1f;

	[SerializeField]
	private float startDelay;

	[SerializeThis]
	[SerializeField]
	private bool isEnabled;

	[SerializeField]
	private bool controlledByBridge = true;

	[SerializeField]
	private bool randomRotation = true;

	[SerializeField]
	private bool rightAnglesRotation;

	[SerializeThis]
	private bool bridgeOpen;

	[SerializeThis]
	private float nextTime;

	[SerializeThis]
	private float time;

	public bool BridgeOpen
	{
		get
		{
			return bridgeOpen;
		}
		set
		{
			bridgeOpen = value;
		}
	}

	private void Start()
	{
		if (!this.IsBeingDeserialized())
		{
			// The first spawn waits startDelay plus a random interval; startDelay 3 with the
			// default 0.5 to 1 range gives 3.5 to 4 seconds.
			nextTime = startDelay + UnityEngine.Random.Range(minInterval, maxInterval);
			base.TriggerState = (isEnabled ? 1 : 0);
		}
	}

	private void GenerateGarbage()
	{
		if (objectsPool == null)
		{
			return;
		}
		GameObject next = objectsPool.GetNext();
		if (next == null)
		{
			return;
		}
		Transform transform = next.transform;
		transform.position = CachedTransform.position;
		if (randomRotation)
		{
			if (rightAnglesRotation)
			{
				// Integer Random.Range excludes its upper bound, so each axis gets 0, 90, 180 or
				// 270 degrees.
				transform.rotation = Quaternion.Euler(UnityEngine.Random.Range(0, 4) * 90, UnityEngine.Random.Range(0, 4) * 90, UnityEngine.Random.Range(0, 4) * 90);
			}
			else
			{
				transform.rotation = UnityEngine.Random.rotationUniform;
			}
		}
		else
		{
			transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		Rigidbody rigidbody = next.rigidbody;
		if (rigidbody != null)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
		if (pathfinderDisabled)
		{
			DynamicPathFinderObject pathFinderObject = next.GetComponent<DynamicPathFinderObject>();
			if (pathFinderObject != null)
			{
				pathFinderObject.IsActive = false;
			}
		}
		next.SetActive(true);
	}

	private void Update()
	{
		// Time only accumulates while spawning is allowed, so a closed bridge or a disabled
		// dumpster pauses the countdown instead of resetting it.
		if (LevelSerializer.IsDeserializing || !isEnabled || (controlledByBridge && !bridgeOpen))
		{
			return;
		}
		time += Time.deltaTime;
		if (time >= nextTime)
		{
			GenerateGarbage();
			time = 0f;
			// Later spawns use the interval range alone, without startDelay.
			nextTime = UnityEngine.Random.Range(minInterval, maxInterval);
		}
	}

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		if (triggerState == 0)
		{
			isEnabled = false;
		}
		else
		{
			isEnabled = true;
		}
		return true;
	}
}
