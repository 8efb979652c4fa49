/*
 * Base for sensors that listen to a TriggerHelper's enter and exit events, move its object to
 * layer 11, and report detections through the Sensors component on the same object. Subclasses
 * decide in IsDetected what counts, and UpdateTrigger runs on Awake and on every SensingLevel
 * change.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Sensors))]
public abstract class Sensor : GameBaseBehaviour
{
    public TriggerHelper Trigger;
    
    protected abstract void UpdateTrigger();
	protected abstract bool IsDetected(Collider collider, GameObject other);

	protected Sensors sensors;
    protected HashSet<GameObject> detectedObjects;

    protected override void Awake()
    {
        base.Awake();

		detectedObjects = new HashSet<GameObject>();
        
		sensors = GetComponent<Sensors>();
		sensors.SensingLevelChanged += SensingLevelChanged;
        
        Trigger.gameObject.layer = 11;
		Trigger.TriggerEnter += TriggerEnter;
		Trigger.TriggerExit += TriggerExit;

        UpdateTrigger();
	}

	void TriggerEnter(TriggerHelper sender, Collider other)
    {
        // Detection is keyed by the collider's parent object when there is one, so entry and exit
        // of the same collider map to the same key and each object is reported once until it
        // leaves.
        Transform parent = other.transform.parent;
        GameObject parentGO = (parent == null) ? other.gameObject : parent.gameObject;

        if (!detectedObjects.Contains(parentGO) && IsDetected(other, parentGO))
        {
            Debug.Log("Detected: " + parentGO.name);
			detectedObjects.Add(parentGO);
			sensors.OnDetected(this, parentGO);
		}
	}
	
	void TriggerExit(TriggerHelper sender, Collider other)
    {
        Transform parent = other.transform.parent;
        GameObject parentGO = (parent == null) ? other.gameObject : parent.gameObject;

        if (detectedObjects.Contains(parentGO))
        {
            Debug.Log("Undetected: " + parentGO.name);
            detectedObjects.Remove(parentGO);
			sensors.OnUndetected(this, parentGO);
		}
	}

    void SensingLevelChanged()
    {
        UpdateTrigger();
    }

    protected bool CheckSensingLevel(Stimulus stimulus)
    {
        return stimulus.StimulusLevel >= sensors.SensingLevel;
    }
}
