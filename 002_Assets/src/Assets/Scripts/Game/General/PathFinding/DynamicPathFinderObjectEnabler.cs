/*
 * When a collider enters this trigger and its attached rigidbody has a DynamicPathFinderObject,
 * sets that object's IsActive to the configured state.
 */
using UnityEngine;

public class DynamicPathFinderObjectEnabler : GameBaseBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		Rigidbody attachedRigidbody = other.attachedRigidbody;
		if (attachedRigidbody == null)
		{
			return;
		}
		DynamicPathFinderObject pathFinderObject = attachedRigidbody.GetComponent<DynamicPathFinderObject>();
		if (pathFinderObject == null)
		{
			return;
		}
		pathFinderObject.IsActive = this.state;
	}

	[SerializeField]
	private bool state = true;
}
