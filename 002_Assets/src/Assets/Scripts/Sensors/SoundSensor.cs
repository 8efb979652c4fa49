/*
 * Reports colliders carrying a SoundStimulus whose level reaches the shared SensingLevel; raising
 * SensingLevel to 6 would ignore stimuli at the default level.
 */
using UnityEngine;

public class SoundSensor : Sensor
{
	protected override void UpdateTrigger()
    {
    }

    protected override bool IsDetected(Collider collider, GameObject other)
    {
        SoundStimulus soundStimulus = collider.GetComponent<SoundStimulus>();
        if (soundStimulus == null) return false;
        if (!CheckSensingLevel(soundStimulus)) return false;
		
		return true;
	}
}
