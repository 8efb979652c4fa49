/*
 * Closes Door, shows AlarmConsoleDummy and enables triggering when IntruderFoundAlarmEvent fires.
 * A trigger then opens Door, fires CancelAlarmEvent and disables triggering until the next alarm.
 */
using UnityEngine;

public class TutorialAlarmHandler : Triggerable
{
	public BlastDoor Door;

	public PushButton PushButton;

	public GameObject AlarmConsoleDummy;

	private void Start()
	{
		// Registration happens even when deserializing; only the initial hiding and disabling are
		// skipped then.
		EventManager.Register<IntruderFoundAlarmEvent>(IntruderFound);
		if (!this.IsBeingDeserialized())
		{
			AlarmConsoleDummy.SetActive(false);
			TriggerEnabled = false;
		}
	}

	private void OnDestroy()
	{
		EventManager.Unregister<IntruderFoundAlarmEvent>(IntruderFound);
	}

	private void IntruderFound(AlarmEvent data)
	{
		Door.Close();
		AlarmConsoleDummy.SetActive(true);
		TriggerEnabled = true;
	}

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		Door.Open();
		EventManager.FireEvent(new CancelAlarmEvent(this, Vector3.zero));
		TriggerEnabled = false;
		return true;
	}
}
