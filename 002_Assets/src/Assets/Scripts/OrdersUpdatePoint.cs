/*
 * Shows at most one of its dialogue triggers. Start hides them all and optionally shows the first.
 * Each trigger shows the one whose index equals the trigger state.
 */
using UnityEngine;

public class OrdersUpdatePoint : Triggerable
{
	public SellerioTrigger[] DialogueTriggers;

	public bool IsFirstDialogueEnabledFromStart=true;

    void Start ()
    {
		if (DialogueTriggers.Length == 0) {
			return;
		}

	    for (int i = 0; i < DialogueTriggers.Length; i++)
	    {
		    DialogueTriggers[i].gameObject.SetActive(false);
	    }

		if (IsFirstDialogueEnabledFromStart) {
			DialogueTriggers [0].gameObject.SetActive (true);
		}

		if (this.IsBeingDeserialized ()) {
			return;
		}

		// Only a fresh instance resets the trigger state; a restored one keeps its saved state.
		TriggerState = 0;
	}

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
	    for (int i = 0; i < DialogueTriggers.Length; i++)
	    {
		    DialogueTriggers[i].gameObject.SetActive(false);
	    }

	    // triggerState is used directly as an index and must lie within DialogueTriggers.
	    DialogueTriggers[triggerState].gameObject.SetActive(true);

		return true;
    }
}
