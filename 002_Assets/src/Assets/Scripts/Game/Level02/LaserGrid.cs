/*
 * Drives a laser grid of two banks, each with three beams. The upper and lower banks switch on and
 * off on their own repeating interval lists. A bank that is on shows playing particles and red
 * caps, and its trigger detector sits in place. When a Sellerio body enters that detector, the
 * grid raises an intruder alarm and an analytics event. Switching power sets both banks to the
 * same state. Power, the current state, the interval position and the elapsed time are all
 * serialized, so a loaded level resumes the cycle where it was saved.
 */
using System;
using UnityEngine;

public class LaserGrid : GameBaseBehaviour, IPowered
{
	enum LaserState
	{
		On,
		Off
	}

	public enum LaserRotation
	{
		None,
		Constant
	}

	[SerializeThis]
	private LaserState _upperState;

	[SerializeThis]
	private LaserState _lowerState;

	/// <summary>
	/// Position in IntervalsUpper of the interval now being timed. It wraps to 0 at the end of the
	/// array.
	/// </summary>
	[SerializeThis]
	private int _upperIndex;

	[SerializeThis]
	private int _lowerIndex;

	[SerializeThis]
	private int _rotationIndex;

	[SerializeThis]
	private float _upperTime;

	[SerializeThis]
	private float _lowerTime;

	[SerializeThis]
	private bool _powered;

	public bool PoweredFromStart = true;

	/// <summary>
	/// Each entry is how long, in seconds, the bank stays in its current state before it flips.
	/// With {4,2,1,2} and a start in On, the bank is on for 4 s, off for 2 s, on for 1 s and off
	/// for 2 s, then the cycle repeats.
	/// </summary>
	public float[] IntervalsUpper = new float[4] { 4f, 2f, 1f, 2f };

	public float[] IntervalsLower = new float[4] { 4f, 2f, 1f, 2f };

	public float RotationSpeed = 15f;

	/// <summary>
	/// Indices 0 to 2 belong to the upper bank and 3 to 5 to the lower bank. They are filled from
	/// the children Ray1 to Ray6 and Ray1PS to Ray6PS.
	/// </summary>
	private GameObject[] RayCaps;

	private ParticleSystem[] Rays;

	[SerializeField]
	private TriggerHelper upperDetector;

	[SerializeField]
	private TriggerHelper lowerDetector;

	public float InitialRotationDegrees;

	public LaserRotation LaserRotationState;

	public AudioSource LaserGridAudio;

	public bool IsPowered
	{
		get
		{
			return _powered;
		}
		set
		{
			_powered = value;
			// Powering on or off puts both banks into the same state. The on/off cycles then
			// restart from that state, with their saved indices and times left as they are.
			_upperState = (_lowerState = ((!_powered) ? LaserState.Off : LaserState.On));
			UpperRaysOnOff(_upperState);
			LowerRaysOnOff(_lowerState);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		RayCaps = new GameObject[6];
		Rays = new ParticleSystem[6];
		for (int i = 1; i <= 6; i++)
		{
			RayCaps[i - 1] = FindChildRecursive("Ray" + i).gameObject;
			Rays[i - 1] = FindChildRecursive("Ray" + i + "PS").gameObject.GetComponent<ParticleSystem>();
		}
		if (upperDetector != null)
		{
			upperDetector.TriggerEnter += detectorTriggerEnter;
		}
		if (lowerDetector != null)
		{
			lowerDetector.TriggerEnter += detectorTriggerEnter;
		}
		// A loaded level keeps its saved power and states, and OnDeserialized redraws them. Only a
		// fresh start applies the default power and the initial rotation.
		if (!this.IsBeingDeserialized())
		{
			IsPowered = PoweredFromStart;
			UpperRaysOnOff(_upperState);
			LowerRaysOnOff(_lowerState);
			CachedTransform.Rotate(0f, InitialRotationDegrees, 0f);
		}
	}

	private void OnDeserialized()
	{
		UpperRaysOnOff(_upperState);
		LowerRaysOnOff(_lowerState);
	}

	/// <summary>
	/// The entering collider must be a child of the Sellerio object, because only its parent is
	/// checked. The level is sent 1-based, so CurrentLevelIndex 1 is reported as "2".
	/// </summary>
	private void detectorTriggerEnter(TriggerHelper sender, Collider other)
	{
		Transform parent = other.transform.parent;
		if (parent != null)
		{
			Sellerio sellerio = parent.GetComponent<Sellerio>();
			if (sellerio != null)
			{
				EventManager.FireEvent(new IntruderFoundAlarmEvent(this, sellerio.CachedTransform.position));
				EventManager.FireEvent(new Assets.Scripts.Events.EventSendAnalyticsEvent(this, global::Assets.Scripts.Managers.ServicesManager.AnalyticsEvent.Sellerio_DetectedBy_LaserGrid, new System.Collections.Generic.Dictionary<string, object> { 
				{
					"Level",
					string.Empty + (Singleton<GameManager>.Instance.CurrentLevelIndex + 1)
				} }));
			}
		}
	}

	/// <summary>
	/// The audio check reads both saved states rather than the argument, so the hum keeps playing
	/// while either bank is on. Callers must assign the field before calling.
	/// </summary>
	private void UpperRaysOnOff(LaserState state)
	{
		if (_upperState == LaserState.On || _lowerState == LaserState.On)
		{
			if (LaserGridAudio != null)
			{
				LaserGridAudio.Play();
			}
		}
		else if (LaserGridAudio != null)
		{
			LaserGridAudio.Stop();
		}
		if (state == LaserState.On)
		{
			Rays[0].Play();
			Rays[1].Play();
			Rays[2].Play();
			RayCaps[0].renderer.material.color = Color.red;
			RayCaps[1].renderer.material.color = Color.red;
			RayCaps[2].renderer.material.color = Color.red;
			if (upperDetector != null)
			{
				upperDetector.CachedTransform.localPosition = Vector3.zero;
			}
		}
		else
		{
			Rays[0].Stop();
			Rays[1].Stop();
			Rays[2].Stop();
			RayCaps[0].renderer.material.color = Color.yellow;
			RayCaps[1].renderer.material.color = Color.yellow;
			RayCaps[2].renderer.material.color = Color.yellow;
			if (upperDetector != null)
			{
				// An off bank's detector is pushed 100 units along local z, away from where the
				// beams are, so a Sellerio standing there no longer trips it.
				upperDetector.CachedTransform.localPosition = new Vector3(0f, 0f, 100f);
			}
		}
	}

	private void LowerRaysOnOff(LaserState state)
	{
		if (_upperState == LaserState.On || _lowerState == LaserState.On)
		{
			if (LaserGridAudio != null)
			{
				LaserGridAudio.Play();
			}
		}
		else if (LaserGridAudio != null)
		{
			LaserGridAudio.Stop();
		}
		if (state == LaserState.On)
		{
			Rays[3].Play();
			Rays[4].Play();
			Rays[5].Play();
			RayCaps[3].renderer.material.color = Color.red;
			RayCaps[4].renderer.material.color = Color.red;
			RayCaps[5].renderer.material.color = Color.red;
			if (lowerDetector != null)
			{
				lowerDetector.CachedTransform.localPosition = Vector3.zero;
			}
		}
		else
		{
			Rays[3].Stop();
			Rays[4].Stop();
			Rays[5].Stop();
			RayCaps[3].renderer.material.color = Color.yellow;
			RayCaps[4].renderer.material.color = Color.yellow;
			RayCaps[5].renderer.material.color = Color.yellow;
			if (lowerDetector != null)
			{
				lowerDetector.CachedTransform.localPosition = new Vector3(0f, 0f, 100f);
			}
		}
	}

	public void Update()
	{
		if (!LevelSerializer.IsDeserializing)
		{
			// While unpowered, both timers and the rotation stay frozen.
			if (!IsPowered)
			{
				return;
			}
			_upperTime += Time.deltaTime;
			// The comparison is strict, so an interval of 4 flips on the first frame that the
			// elapsed time goes past 4 s. The timer then resets to 0, so any time beyond the
			// interval is dropped.
			if (_upperTime > IntervalsUpper[_upperIndex])
			{
				_upperTime = 0f;
				switch (_upperState)
				{
				case LaserState.On:
					_upperState = LaserState.Off;
					UpperRaysOnOff(_upperState);
					break;
				case LaserState.Off:
					_upperState = LaserState.On;
					UpperRaysOnOff(_upperState);
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
				_upperIndex++;
				if (_upperIndex == IntervalsUpper.Length)
				{
					_upperIndex = 0;
				}
			}
			_lowerTime += Time.deltaTime;
			if (_lowerTime > IntervalsLower[_lowerIndex])
			{
				_lowerTime = 0f;
				switch (_lowerState)
				{
				case LaserState.On:
					_lowerState = LaserState.Off;
					LowerRaysOnOff(_lowerState);
					break;
				case LaserState.Off:
					_lowerState = LaserState.On;
					LowerRaysOnOff(_lowerState);
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
				_lowerIndex++;
				if (_lowerIndex == IntervalsLower.Length)
				{
					_lowerIndex = 0;
				}
			}
			if (LaserRotationState == LaserRotation.Constant)
			{
				CachedTransform.Rotate(0f, Time.deltaTime * RotationSpeed, 0f);
			}
		}
	}
}
