/*
 * Base type whose DrillerCrashed hook does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class CollisionControlBox : GameBaseBehaviour
{
	public virtual void DrillerCrashed(Vector3 point)
	{
	}
}
