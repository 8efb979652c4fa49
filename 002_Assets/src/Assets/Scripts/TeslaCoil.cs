/*
 * Drives a coil with upper and lower spark zones that blink on and off on their own interval
 * cycles while the coil is both powered and active. A Sellerio entering either detector is
 * captured, and SellerioKilledEvent fires after four seconds of powered, active frames. Other
 * rigidbodies implementing ITeslaDestroyable are destroyed. The power and activity setters,
 * triggers, Start and OnDeserialized all funnel into Resolve, which switches both zones and the
 * Sparkles particles together.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Events;
using Assets.Scripts.Managers;
using UnityEngine;

public class TeslaCoil : Triggerable, IPowered
{
	private enum TeslaState
	{
		Normal = 0,
		SellerioCaptured = 1,
		SellerioKilled = 2
	}

	private enum SparkState
	{
		On = 0,
		Off = 1
	}

	private const float SellerioDeathDelay = 4f;

	public AudioSource AudioElectrocute;

	[SerializeThis]
	private bool _powered;

	[SerializeThis]
	private bool _active;

	[SerializeThis]
	private SparkState _upperState;

	[SerializeThis]
	private SparkState _lowerState;

	[SerializeThis]
	private int _upperIndex;

	[SerializeThis]
	private int _lowerIndex;

	[SerializeThis]
	private float _upperTime;

	[SerializeThis]
	private float _lowerTime;

	private GameObject upperSparks;

	private GameObject lowerSparks;

	private TriggerHelper upperDetector;

	private TriggerHelper lowerDetector;

	private ParticleSystem[] _sparkles;

	public bool PoweredFromStart = true;

	public bool ActiveFromStart = true;

	/// <summary>
	/// Only moves forward: Normal, then SellerioCaptured on detection, then SellerioKilled; nothing
	/// in this class sets it back to Normal.
	/// </summary>
	[SerializeThis]
	private TeslaState state;

	[SerializeThis]
	private float sellerioKillTime;

	/// <summary>
	/// UpdateSparks toggles the zone each time the current entry elapses. Starting from On, the
	/// default {4,2,1,2} gives on 4 s, off 2 s, on 1 s, off 2 s, then repeats.
	/// </summary>
	public float[] UpperIntervals = new float[4] { 4f, 2f, 1f, 2f };

	public float[] LowerIntervals = new float[4] { 4f, 2f, 1f, 2f };

	public bool IsPowered
	{
		get
		{
			return _powered;
		}
		set
		{
			_powered = value;
			Resolve();
		}
	}

	[SerializeThis]
	public bool IsActive
	{
		get
		{
			return _active;
		}
		set
		{
			_active = value;
			Resolve();
		}
	}

	/// <summary>
	/// Missing spark or detector children stay null and are skipped later. The initial zone, power,
	/// activity and trigger values are applied only when not being deserialized.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Transform child = FindChildRecursive("UpperSparks");
		upperSparks = child != null ? child.gameObject : null;
		child = FindChildRecursive("LowerSparks");
		lowerSparks = child != null ? child.gameObject : null;
		child = FindChildRecursive("UpperDetector");
		upperDetector = child != null ? child.GetComponent<TriggerHelper>() : null;
		child = FindChildRecursive("LowerDetector");
		lowerDetector = child != null ? child.GetComponent<TriggerHelper>() : null;
		_sparkles = GetComponentsInChildren<ParticleSystem>();
		if (upperDetector != null)
		{
			upperDetector.TriggerEnter += detectorTriggerEnter;
		}
		if (lowerDetector != null)
		{
			lowerDetector.TriggerEnter += detectorTriggerEnter;
		}
		if (!this.IsBeingDeserialized())
		{
			// These calls run while _powered still holds its default false, so they switch both
			// zones off. Start's Resolve then applies the real state.
			SetUpperState(_upperState);
			SetLowerState(_lowerState);
			_powered = PoweredFromStart;
			_active = ActiveFromStart;
			base.TriggerState = (IsActive ? 1 : 0);
		}
	}

	private void Start()
	{
		if (this.IsBeingDeserialized())
		{
			return;
		}
		Resolve();
	}

	private void OnDeserialized()
	{
		Resolve();
	}

	/// <summary>
	/// Overrides the zones' visuals without touching _upperState or _lowerState, so the blink cycle
	/// continues from its saved state at the next toggle.
	/// </summary>
	private void Resolve()
	{
		if (IsActive && IsPowered)
		{
			SetLowerState(SparkState.On);
			SetUpperState(SparkState.On);
			for (int i = 0; i < _sparkles.Length; i++)
			{
				if (_sparkles[i].gameObject.name.Equals("Sparkles"))
				{
					_sparkles[i].Play();
				}
			}
			return;
		}
		SetLowerState(SparkState.Off);
		SetUpperState(SparkState.Off);
		for (int j = 0; j < _sparkles.Length; j++)
		{
			if (_sparkles[j].gameObject.name.Equals("Sparkles"))
			{
				_sparkles[j].Stop();
			}
		}
	}

	public void TurnOn()
	{
		IsActive = true;
	}

	public void TurnOff()
	{
		IsActive = false;
	}

	/// <summary>
	/// Shared by both detectors. Once a Sellerio is captured, every later entry is ignored,
	/// including ITeslaDestroyable bodies.
	/// </summary>
	private void detectorTriggerEnter(TriggerHelper sender, Collider other)
	{
		if (!IsPowered || !IsActive || state != TeslaState.Normal)
		{
			return;
		}
		Rigidbody attachedRigidbody = other.attachedRigidbody;
		if (attachedRigidbody == null)
		{
			return;
		}
		Sellerio sellerio = attachedRigidbody.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			EventManager.FireEvent(new EventSendAnalyticsEvent(this, ServicesManager.AnalyticsEvent.Sellerio_DetectedBy_TeslaCoil, new Dictionary<string, object>
			{
				{ "Level", string.Empty + (Singleton<GameManager>.Instance.CurrentLevelIndex + 1) }
			}));
			sellerio.Capture(true);
			state = TeslaState.SellerioCaptured;
			sellerioKillTime = 0f;
			return;
		}
		ITeslaDestroyable teslaDestroyable = (ITeslaDestroyable)attachedRigidbody.GetComponent(typeof(ITeslaDestroyable));
		if (teslaDestroyable != null)
		{
			teslaDestroyable.DestroyByTesla();
		}
	}

	private void SetUpperState(SparkState state)
	{
		SetSparksState(upperSparks, upperDetector, state);
	}

	private void SetLowerState(SparkState state)
	{
		SetSparksState(lowerSparks, lowerDetector, state);
	}

	/// <summary>
	/// A zone shows only when asked for On while powered. When off, the detector is moved 100 units
	/// along local z instead of disabled. Both zones share one AudioElectrocute, so the last call
	/// decides whether it plays; in Resolve that is the upper zone.
	/// </summary>
	private void SetSparksState(GameObject sparks, TriggerHelper detector, SparkState state)
	{
		if (AudioElectrocute != null)
		{
			if (state == SparkState.On && IsPowered)
			{
				AudioElectrocute.Play();
			}
			else
			{
				AudioElectrocute.Stop();
			}
		}
		if (sparks != null)
		{
			sparks.SetActive(state == SparkState.On && IsPowered);
		}
		if (detector != null)
		{
			detector.CachedTransform.localPosition = new Vector3(0f, 0f, (state == SparkState.On && IsPowered) ? 0 : 100);
		}
	}

	/// <summary>
	/// Blink timers and the kill countdown advance only while powered, active and not
	/// deserializing; losing power pauses them without resetting them.
	/// </summary>
	private void Update()
	{
		if (LevelSerializer.IsDeserializing || !IsPowered)
		{
			return;
		}
		if (!IsActive)
		{
			return;
		}
		UpdateSparks(upperSparks, upperDetector, ref _upperTime, UpperIntervals, ref _upperIndex, ref _upperState);
		UpdateSparks(lowerSparks, lowerDetector, ref _lowerTime, LowerIntervals, ref _lowerIndex, ref _lowerState);
		if (state == TeslaState.SellerioCaptured && IsPowered)
		{
			sellerioKillTime += Time.deltaTime;
			if (sellerioKillTime >= SellerioDeathDelay)
			{
				state = TeslaState.SellerioKilled;
				EventManager.FireEvent(new SellerioKilledEvent(this));
			}
		}
	}

	/// <summary>
	/// Resetting time to 0 drops any overshoot, so an interval reached at 4.03 s starts the next
	/// one from zero. The state and index refs write back into the serialized fields.
	/// </summary>
	private void UpdateSparks(GameObject sparks, TriggerHelper detector, ref float time, float[] intervals, ref int idx, ref SparkState state)
	{
		time += Time.deltaTime;
		if (!(time >= intervals[idx]))
		{
			return;
		}
		time = 0f;
		switch (state)
		{
			case SparkState.On:
				state = SparkState.Off;
				SetSparksState(sparks, detector, state);
				break;
			case SparkState.Off:
				state = SparkState.On;
				SetSparksState(sparks, detector, state);
				break;
		}
		idx++;
		if (idx >= intervals.Length)
		{
			idx = 0;
		}
	}

	/// <summary>
	/// 0 deactivates and 1 activates through the IsActive setter and so through Resolve. Any other
	/// value changes nothing but still returns true.
	/// </summary>
	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		switch (triggerState)
		{
			case 0:
				IsActive = false;
				break;
			case 1:
				IsActive = true;
				break;
		}
		return true;
	}
}
