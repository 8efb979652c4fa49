/*
 * When triggered, applies one action (activate, deactivate or toggle) to every listed object,
 * ignores the trigger state and sender, and returns true.
 */
using UnityEngine;

public class ObjectsEnabler : Triggerable
{
    public TriggerAction Action;
    public GameObject[] Objects;

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
        for (int i= 0; i < Objects.Length; i++)
        {
            var obj = Objects[i];
            switch (Action)
            {
				case TriggerAction.Activate:
					obj.SetActive (true);
                    break;
				case TriggerAction.Deactivate:
					obj.SetActive (false);
                    break;
				case TriggerAction.Toggle:
					// Toggle reads activeSelf, the object's own flag, so it still flips an object
					// whose parent is inactive.
					obj.SetActive (!obj.activeSelf);
                    break;
            }
        }
		return true;
	}

	public enum TriggerAction
    {
		Activate,
		Deactivate,
		Toggle,
    }
}
