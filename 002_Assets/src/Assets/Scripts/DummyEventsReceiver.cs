using UnityEngine;

public class DummyEventsReceiver : GameBaseBehaviour {

	/// <summary>
	/// Reached by name like a Unity message; empty so the step call has a receiver.
	/// </summary>
	void Sellerio_Step()
	{
		// Fires when the animation steps
	}
}
