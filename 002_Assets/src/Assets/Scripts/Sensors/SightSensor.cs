/*
 * Reports colliders carrying a SightStimulus whose StimulusLevel is at least the Sensors level;
 * the default level of 5 passes the default sensing level of 4.
 */
using UnityEngine;

public class SightSensor : Sensor
{
	protected override void UpdateTrigger()
    {
    }
	
	protected override bool IsDetected(Collider collider, GameObject other)
    {
		SightStimulus sightStimulus = collider.GetComponent<SightStimulus>();
        if (sightStimulus == null) return false;

        if (!CheckSensingLevel(sightStimulus)) return false;
		
		return true;
	}
}
