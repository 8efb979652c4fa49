/*
 * Relays detections from its Sensor components as Detected and Undetected events. It holds the
 * shared SensingLevel, starting at 4, and raises SensingLevelChanged only when the value actually
 * changes.
 */
using UnityEngine;

[DontStore]
public class Sensors : GameBaseBehaviour
{
	private int sensingLevel = 4;
	public int SensingLevel
    {
		get { return sensingLevel; }
		set
        {
			if (sensingLevel != value)
            {
				sensingLevel = value;
				if (SensingLevelChanged != null)
					SensingLevelChanged();
			}
		}
	}

	public event DetectedHandler Detected;
	public event DetectedHandler Undetected;
	public event System.Action SensingLevelChanged;

	public void OnDetected(Sensor sensor, GameObject other)
    {
		if (Detected != null)
			Detected(sensor, other);
	}
	
	public void OnUndetected(Sensor sensor, GameObject other)
    {
		if (Undetected != null)
			Undetected(sensor, other);
	}
}
