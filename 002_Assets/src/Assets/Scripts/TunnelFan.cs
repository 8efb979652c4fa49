/*
 * Runs a fan whose rotor alternates between spinning and stopped on a repeating Intervals cycle
 * while powered and active. Update maps accumulated time onto the cycle and animates the rotor
 * with eased starts and stops. It then calls Resolve every frame, so audio, detector subscriptions
 * and trigger flags follow the rotor. A Sellerio entering a subscribed detector is ragdolled,
 * blown away and killed through KillSellerio.
 */
using System;
using UnityEngine;

public class TunnelFan : KillSellerioWithDelay, IPowered
{
	private enum FanState
	{
		On = 0,
		Off = 1
	}

	private enum RotorState
	{
		Moving = 0,
		Stopped = 1
	}

	public AudioSource AudioFlow;

	[SerializeThis]
	private bool _powered;

	[SerializeThis]
	private bool _active;

	public bool EnableWalkthrough;

	[SerializeThis]
	private FanState _state;

	[SerializeThis]
	private float _time;

	/// <summary>
	/// Starts Stopped, so Awake's Resolve leaves the audio off and the detectors unsubscribed until
	/// Update first spins the rotor.
	/// </summary>
	[SerializeThis]
	private RotorState _rotorState = RotorState.Stopped;

	private TriggerHelper[] _detectors;

	private Transform _rotor;

	private float _sum;

	public bool PoweredFromStart = true;

	public bool ActiveFromStart = true;

	public int DetectorCount = 4;

	/// <summary>
	/// Even indices are spinning phases and odd indices are stopped phases. They are measured in
	/// cycle time, which runs at a quarter of real time, so the default 4 lasts 16 real seconds.
	/// </summary>
	public float[] Intervals = new float[4] { 4f, 2f, 1f, 2f };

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

	protected bool IsMoving
	{
		get
		{
			return _rotorState == RotorState.Moving;
		}
		set
		{
			_rotorState = ((!value) ? RotorState.Stopped : RotorState.Moving);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		float[] intervals = Intervals;
		foreach (float interval in intervals)
		{
			_sum += interval;
		}
		// At least four slots. Slots at or beyond DetectorCount stay null and are skipped by
		// SetState; children are looked up as Detector0, Detector1, and so on.
		_detectors = new TriggerHelper[Math.Max(DetectorCount, 4)];
		for (int j = 0; j < DetectorCount; j++)
		{
			_detectors[j] = FindChildRecursive("Detector" + j).GetComponent<TriggerHelper>();
			if (_detectors[j] != null)
			{
				_detectors[j].TriggerEnter += detectorTriggerEnter;
			}
		}
		_rotor = FindChildRecursive("TunnelFanRotor").transform;
		if (!this.IsBeingDeserialized())
		{
			SetState(_state);
			_powered = PoweredFromStart;
			_active = ActiveFromStart;
			Resolve();
		}
	}

	private void OnDeserialized()
	{
		Resolve();
	}

	private void Resolve()
	{
		SetState((!IsActive || !IsPowered) ? FanState.Off : FanState.On);
	}

	public void TurnOn()
	{
		IsActive = true;
	}

	public void TurnOff()
	{
		IsActive = false;
	}

	private void detectorTriggerEnter(TriggerHelper sender, Collider other)
	{
		if (!IsPowered || !IsActive || _state != FanState.On)
		{
			return;
		}
		Transform parent = other.transform.parent;
		if (parent == null)
		{
			return;
		}
		Sellerio sellerio = parent.GetComponent<Sellerio>();
		if (sellerio == null || sellerio.CurrentState is SellerioKilled)
		{
			return;
		}
		System.Random random = new System.Random();
		sellerio.RagdollSwitcher.Ragdoll = true;
		Rigidbody[] componentsInChildren = sellerio.RagdollSwitcher.RagdollModel.GetComponentsInChildren<Rigidbody>();
		for (int j = 0; j < componentsInChildren.Length; j++)
		{
			// Local -z plus jitter of up to ±0.5 per axis, rotated by the fan and scaled by 40.
			// Jitter (0.2,-0.1,0.3) gives (0.2,-0.1,-0.7) before rotation.
			Vector3 force = new Vector3(0f, 0f, -1f);
			force += new Vector3((float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f) * 0.5f;
			force = Matrix4x4.TRS(Vector3.zero, CachedTransform.rotation, Vector3.one).MultiplyVector(force);
			componentsInChildren[j].AddForce(force * 40f, ForceMode.Force);
		}
		KillSellerio();
	}

	/// <summary>
	/// Always unsubscribes first and resubscribes only when on, powered and moving, so repeated
	/// calls never stack handlers. isTrigger follows IsMoving, so a stopped rotor's detectors act
	/// as physical colliders.
	/// </summary>
	private void SetState(FanState state)
	{
		if (AudioFlow != null)
		{
			if (state == FanState.On && IsPowered && IsMoving)
			{
				if (!AudioFlow.isPlaying)
				{
					AudioFlow.Play();
				}
			}
			else
			{
				AudioFlow.Stop();
			}
		}
		for (int i = 0; i < _detectors.Length; i++)
		{
			if (_detectors[i] != null)
			{
				_detectors[i].TriggerEnter -= detectorTriggerEnter;
				if (state == FanState.On && IsPowered && IsMoving)
				{
					_detectors[i].TriggerEnter += detectorTriggerEnter;
				}
			}
		}
		if (EnableWalkthrough)
		{
			for (int j = 0; j < _detectors.Length; j++)
			{
				if (_detectors[j] != null)
				{
					// Local origin while moving, (10000,10000,10000) while stopped.
					_detectors[j].transform.localPosition = new Vector3(10000f, 10000f, 10000f) * (IsMoving ? 0f : 1f);
					_detectors[j].collider.isTrigger = IsMoving;
				}
			}
		}
		for (int k = 0; k < _detectors.Length; k++)
		{
			if (_detectors[k] != null)
			{
				_detectors[k].collider.isTrigger = IsMoving;
			}
		}
	}

	protected void Update()
	{
		base.Update();
		if (LevelSerializer.IsDeserializing || !IsPowered)
		{
			return;
		}
		if (!IsActive)
		{
			return;
		}
		// Cycle time wraps by subtracting _sum once; with the defaults' _sum of 12, 12.01 becomes
		// 0.01.
		_time += Time.deltaTime * 0.25f;
		_time = ((_time <= _sum) ? _time : (_time - _sum));
		float intervalStart = 0f;
		int intervalIndex = 0;
		float intervalLength = Intervals[intervalIndex];
		// With the defaults, _time 5 passes the first 4 and lands in index 1, which starts at 4.
		while (_time > intervalStart + intervalLength)
		{
			intervalStart += intervalLength;
			intervalIndex++;
			intervalLength = Intervals[intervalIndex];
		}
		if (intervalIndex % 2 == 1)
		{
			_rotor.localRotation = Quaternion.Euler(90f, 0f, 0f);
			IsMoving = false;
		}
		else
		{
			float timeInInterval = _time - intervalStart;
			// The start eases in: t=0.25 gives an angle of about 52.7. The end eases out to
			// 360·L+180, so twice that is whole turns and the rotor stops at its 90-degree rest
			// pose.
			if (timeInInterval < 0.5f)
			{
				float angle = 180f * (1f - Mathf.Cos(timeInInterval * (float)Math.PI));
				_rotor.localRotation = Quaternion.Euler(90f + 2f * angle, 0f, 0f);
			}
			else if (timeInInterval > intervalLength - 0.5f)
			{
				float angle = 180f + (intervalLength - 0.5f) * 360f;
				angle += 180f * Mathf.Sin((0.5f - (intervalLength - timeInInterval)) * (float)Math.PI);
				_rotor.localRotation = Quaternion.Euler(90f + 2f * angle, 0f, 0f);
			}
			else
			{
				float angle = 180f + (timeInInterval - 0.5f) * 360f;
				_rotor.localRotation = Quaternion.Euler(90f + 2f * angle, 0f, 0f);
			}
			IsMoving = true;
		}
		Resolve();
	}
}
