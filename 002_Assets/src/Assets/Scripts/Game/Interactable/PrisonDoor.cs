/*
 * Animates a barred door that swings its "PrisonBarsDoorsDoors" child about local Z from 0 to 110
 * degrees, negated by InvertRotation, through the states Closed, Opening, Open and Closing.
 * DoTrigger, Open and Close all start a move through StartTransition. Update then moves openState
 * toward 0 or 1, rotates the bars in UpdateOpening and settles the door in Open or Closed. An
 * AutoReturn door (ReturnTime > 0) reverses by itself after resting ReturnTime seconds in the
 * state opposite its default. TriggerEnabled is cleared when a move starts and set again only when
 * the door comes to rest where triggering is allowed.
 */
using UnityEngine;

public class PrisonDoor : Triggerable, IDoor
{
	protected enum PrisonDoorType
	{
		TwoState = 0,
		AutoReturn = 1
	}

	protected enum PrisonDoorState
	{
		Closed = 0,
		Opening = 1,
		Open = 2,
		Closing = 3
	}

	protected const float OpenRotation = 110f;

	public bool InvertRotation;

	[SerializeThis]
	protected PrisonDoorType type;

	[SerializeThis]
	protected PrisonDoorState state;

	[SerializeThis]
	protected float time;

	[SerializeThis]
	protected float openState;

	[SerializeThis]
	protected int openCounter;

	public float OpenTime = 0.5f;

	public float ReturnTime;

	public bool DefaultOpen;

	protected Transform door;

	protected DynamicPathFinderObject pathFinderObject;

	public AudioSource PrisonDoorAudioSource;

	[SerializeThis]
	protected PrisonDoorState defaultState;

	[SerializeThis]
	protected PrisonDoorState opositeState;

	public bool IsOpen
	{
		get
		{
			return state == PrisonDoorState.Open;
		}
	}

	public bool IsClosed
	{
		get
		{
			return state == PrisonDoorState.Closed;
		}
	}

	public bool IsOpening
	{
		get
		{
			return state == PrisonDoorState.Opening;
		}
	}

	public bool IsClosing
	{
		get
		{
			return state == PrisonDoorState.Closing;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		door = FindChildRecursive(CachedTransform, "PrisonBarsDoorsDoors");
		pathFinderObject = GetComponent<DynamicPathFinderObject>();
		if (this.IsBeingDeserialized())
		{
			return;
		}
		TriggerEnabled = true;
	}

	public void Initialize(float time)
	{
		ReturnTime = time;
	}

	private void Start()
	{
		if (!this.IsBeingDeserialized())
		{
			if (ReturnTime > 0f)
			{
				type = PrisonDoorType.AutoReturn;
			}
			else
			{
				type = PrisonDoorType.TwoState;
			}
			state = PrisonDoorState.Closed;
			if (DefaultOpen)
			{
				if (pathFinderObject != null)
				{
					pathFinderObject.IsActive = false;
				}
				state = PrisonDoorState.Open;
				// A door that starts open skips the animation: the bars are placed at full
				// rotation and openState is already 1.
				door.localRotation = Quaternion.Euler(new Vector3(0f, 0f, OpenRotation * ((!InvertRotation) ? 1f : (-1f))));
				openState = 1f;
			}
			base.TriggerState = (DefaultOpen ? 1 : 0);
			defaultState = ((!DefaultOpen) ? PrisonDoorState.Closed : PrisonDoorState.Open);
			opositeState = ((!DefaultOpen) ? PrisonDoorState.Open : PrisonDoorState.Closed);
		}
	}

	private void Update()
	{
		if (LevelSerializer.IsDeserializing)
		{
			return;
		}
		// Update does nothing while the door rests in its default state, or in the opposite state
		// on a TwoState door. Only moving doors and AutoReturn doors waiting to return go further.
		if (state == defaultState || (state == opositeState && type == PrisonDoorType.TwoState))
		{
			return;
		}
		if (state == PrisonDoorState.Opening || state == PrisonDoorState.Closing)
		{
			// openState covers 0..1 in OpenTime seconds. With OpenTime 0.5 and deltaTime 0.02, the
			// step is 0.04, so a full swing takes 25 frames.
			float step = Time.deltaTime / OpenTime;
			if (state == PrisonDoorState.Opening)
			{
				openState += step;
			}
			else
			{
				openState -= step;
			}
			openState = Mathf.Clamp01(openState);
			UpdateOpening();
			if (openState <= 0f || openState >= 1f)
			{
				time = 0f;
				state = ((state != PrisonDoorState.Closing) ? PrisonDoorState.Open : PrisonDoorState.Closed);
				// An AutoReturn door that reaches its opposite state keeps triggers disabled until
				// it has returned to its default.
				if (state == defaultState || (state == opositeState && type == PrisonDoorType.TwoState))
				{
					TriggerEnabled = true;
				}
			}
		}
		else if (state == opositeState && type == PrisonDoorType.AutoReturn)
		{
			// time was reset when the door came to rest, so the wait counts from arrival.
			time += Time.deltaTime;
			if (time >= ReturnTime)
			{
				StartTransition();
			}
		}
	}

	protected virtual void UpdateOpening()
	{
		door.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.SmoothStep(0f, OpenRotation * ((!InvertRotation) ? 1f : (-1f)), openState)));
	}

	protected void StartTransition()
	{
		if (state == PrisonDoorState.Opening || state == PrisonDoorState.Open)
		{
			state = PrisonDoorState.Closing;
		}
		else
		{
			state = PrisonDoorState.Opening;
		}
		if (PrisonDoorAudioSource != null)
		{
			PrisonDoorAudioSource.Stop();
			PrisonDoorAudioSource.Play();
		}
		if (pathFinderObject != null)
		{
			// The path obstacle turns on as soon as closing begins and off as soon as opening
			// begins, not when the motion ends.
			pathFinderObject.IsActive = state == PrisonDoorState.Closing;
		}
	}

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		bool changesState = false;
		if (triggerState == 0)
		{
			if (state == PrisonDoorState.Opening || state == PrisonDoorState.Open)
			{
				changesState = true;
			}
		}
		else if (state == PrisonDoorState.Closing || state == PrisonDoorState.Closed)
		{
			changesState = true;
		}
		// Trigger state 0 asks to close and 1 asks to open. The request is honoured only if the
		// door is not already heading that way and is resting in a state that accepts triggers.
		if (changesState && (state == defaultState || (state == opositeState && type == PrisonDoorType.TwoState)))
		{
			TriggerEnabled = false;
			StartTransition();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Open and Close share a counter, so several callers can hold the door open. It closes only
	/// once every Open has been matched by a Close; extra Close calls are clamped at zero.
	/// </summary>
	public bool Open()
	{
		openCounter++;
		if (state == PrisonDoorState.Closing || state == PrisonDoorState.Closed)
		{
			TriggerEnabled = false;
			StartTransition();
			return true;
		}
		return false;
	}

	public bool Close()
	{
		openCounter--;
		if (openCounter < 0)
		{
			openCounter = 0;
		}
		if (openCounter == 0 && (state == PrisonDoorState.Opening || state == PrisonDoorState.Open))
		{
			TriggerEnabled = false;
			StartTransition();
			return true;
		}
		return false;
	}
}
