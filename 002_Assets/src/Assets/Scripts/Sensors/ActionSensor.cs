/*
 * Reports any collider carrying an ActionStimulus, with no sensing-level check and no trigger
 * adjustment.
 */
using UnityEngine;

[DontStore]
public class ActionSensor : Sensor
{
	protected override void UpdateTrigger()
    {
	}

	protected override bool IsDetected(Collider collider, GameObject other)
    {
        ActionStimulus actionStimulus = collider.GetComponent<ActionStimulus>();
		if(actionStimulus == null) return false;

        return true;
	}
}
