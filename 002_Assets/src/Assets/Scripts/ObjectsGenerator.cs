/*
 * Pulls objects from SmarterPools at this position on a fixed interval. It steps through a cyclic
 * pattern of pool numbers, where 0 means skip that slot.
 */
using UnityEngine;

public class ObjectsGenerator : GameBaseBehaviour
{
	[SerializeField]
	protected SmarterPool[] objectsPools;

	[SerializeField]
	protected float interval = 2f;

	[SerializeField]
	protected int[] pattern;

	[SerializeThis]
	private int currentIdx;

	[SerializeThis]
	private float time;

	private void Update()
	{
		if (!LevelSerializer.IsDeserializing)
		{
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				GenerateObject();
				// Adding interval instead of resetting to it keeps frame overshoot. For example,
				// time -0.1 plus 2 gives 1.9.
				time += interval;
			}
		}
	}

	private void GenerateObject()
	{
		if (objectsPools == null || objectsPools.Length == 0)
		{
			return;
		}
		// Pattern entries are 1-based pool numbers, so pattern {2,0,1} takes from pool index 1,
		// skips a slot, takes from index 0, and then wraps.
		int poolNumber = pattern[currentIdx++];
		currentIdx %= pattern.Length;
		if (poolNumber != 0)
		{
			SmarterPool smarterPool = objectsPools[poolNumber - 1];
			GameObject next = smarterPool.GetNext();
			if (next != null)
			{
				next.transform.position = CachedTransform.position;
				next.transform.rotation = Quaternion.identity;
				next.rigidbody.velocity = Vector3.zero;
				next.rigidbody.angularVelocity = Vector3.zero;
			}
		}
	}
}
