/*
 * Plays the linked Catcher's footstep or idle audio when Catcher_Step or Catcher_Idle is invoked;
 * each does nothing if the catcher or its source is unset.
 */
using UnityEngine;

public class CatcherEventsReceiver : GameBaseBehaviour
{
	public Catcher catcher;
	public bool catcherSearched = false;

	void Catcher_Step()
	{
		if (catcher != null && catcher.audioFootsteps != null)
			catcher.audioFootsteps.PlayDelayed(0f);
	}

	void Catcher_Idle()
	{
		if (catcher != null && catcher.audioIdle != null && catcher.audioIdle.clip != null)
		{
			Debug.Log("Catcher -> Idle sound.\n");
			catcher.audioIdle.PlayDelayed(0f);
		}
	}

}
