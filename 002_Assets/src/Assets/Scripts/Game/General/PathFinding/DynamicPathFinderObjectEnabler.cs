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
		DynamicPathFinderObject component = attachedRigidbody.GetComponent<DynamicPathFinderObject>();
		if (component == null)
		{
			return;
		}
		component.IsActive = this.state;
	}

	[SerializeField]
	private bool state = true;
}
