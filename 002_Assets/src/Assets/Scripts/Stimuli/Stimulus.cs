/*
 * Base for stimuli. Awake moves the assigned Collider's object onto the configured stimuli layer.
 * UpdateCollider, empty here, runs after Awake and whenever StimulusLevel, default 5, changes
 * value.
 */
using UnityEngine;

public abstract class Stimulus : GameBaseBehaviour
{
    public Collider Collider;
    protected Transform childColliderTransform;

	private int stimulusLevel = 5;
	public int StimulusLevel
    {
		get { return stimulusLevel; }
		set
        {
            if (stimulusLevel != value)
            {
				stimulusLevel = value;
				UpdateCollider();
			}
		}
	}

    protected override void Awake()
    {
        base.Awake();

        childColliderTransform = Collider.transform;
        Collider.gameObject.layer = (int)Singleton<GameConfig>.Instance.StimuliLayer;
        UpdateCollider();
    }

    protected virtual void UpdateCollider()
    {
    }
}
