/*
 * Hands its own GameObject back to the nearest parent SmarterPool whenever it is disabled.
 */
using UnityEngine;

public class SmarterPoolObject : GameBaseBehaviour
{
	private SmarterPool pool;

	protected override void Awake()
	{
		base.Awake();
		pool = GetComponentInParent<SmarterPool>();
	}

	private void OnDisable()
	{
		if (pool != null)
		{
			pool.AddToPool(base.gameObject);
		}
	}
}
