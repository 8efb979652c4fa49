/*
 * Security beam whose mode comes from Function. On and Off hold the sensor in that state, and
 * Flicker waits InitialDelay and then alternates through OnOffIntervals. Turning the sensor off
 * hides TubeRay and moves SensorObject 100 units along its local Z, and turning it on restores
 * both. A Sellerio entering the sensors fires an intruder alarm and an analytics event, and
 * leaving fires an intruder-lost alarm. The mode state, timer and interval index are serialized,
 * so Awake sets up the initial mode only for objects that are not being loaded.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Events;
using Assets.Scripts.Managers;
using UnityEngine;

public class SecurityScanner : GameBaseBehaviour
{
	public GameObject TubeRay;
	public float InitialDelay = 8f;
	/// <summary>
	/// Counting from index 0 after Initiating, even entries time On phases and odd entries time Off
	/// phases. With the defaults that is on 1 s, off 3, on 3, off 3, then repeat. The array must
	/// not be empty.
	/// </summary>
	public float[] OnOffIntervals = new float[] { 1f, 3f, 3f, 3f };
	public Transform SensorObject;
	public AudioSource SecurityScannerAudioSource;

	public enum SecurityScannerFunction
	{
		On,
		Off,
		Flicker
	}

	[SerializeThis]
	public SecurityScannerFunction Function = SecurityScannerFunction.Flicker;

	protected enum SecurityScannerState
	{
		Initiating,
		On,
		Off
	}

	protected Sensors sensors;

	[SerializeThis]
	protected bool alerted;

	[SerializeThis]
	protected SecurityScannerState state;

	[SerializeThis]
	private float time;

	[SerializeThis]
	private int intervalIndex;

	private RandomParticleBurstEmiter _particles;

	protected override void Awake()
	{
		base.Awake();

		this.sensors = this.GetComponent<Sensors>();
		this.sensors.Detected += this.sensors_Detected;
		this.sensors.Undetected += this.sensors_Undetected;
		this._particles = this.GetComponentInChildren<RandomParticleBurstEmiter>();

		// The sensor and particle hooks above are set up before this return, so loaded objects
		// have them too.
		if (this.IsBeingDeserialized()) return; // Don't run this code if "This" is being deserialized - values are restored by the serializer, not here.

		switch (this.Function)
		{
			case SecurityScannerFunction.On:
				this.EnableSensor();
				if (_particles != null)
					_particles.IsEnabled = false;
				this.state = SecurityScannerState.On;

				if (this.SecurityScannerAudioSource != null)
					this.SecurityScannerAudioSource.Play();
				break;

			case SecurityScannerFunction.Off:
				this.DisableSensor();
				if (_particles != null)
					_particles.IsEnabled = false;
				this.state = SecurityScannerState.Off;

				if (this.SecurityScannerAudioSource != null)
					this.SecurityScannerAudioSource.Stop();
				break;

			case SecurityScannerFunction.Flicker:
				this.DisableSensor();
				if (_particles != null)
					_particles.IsEnabled = true;
				this.state = SecurityScannerState.Initiating;
				break;
		}
	}

	private void DisableSensor()
	{
		this.TubeRay.SetActive(false);
		this.SensorObject.localPosition = new Vector3(0, 0, 100);
	}

	private void EnableSensor()
	{
		this.TubeRay.SetActive(true);
		this.SensorObject.localPosition = new Vector3(0, 0, 0);
	}

	private void sensors_Detected(Sensor sensor, GameObject other)
	{
		Sellerio sellerio = other.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			this.alerted = true;
			EventManager.FireEvent(new IntruderFoundAlarmEvent(this, sellerio.CachedTransform.position));
			// The level is sent as a 1-based string: CurrentLevelIndex 0 is reported as "1".
			EventManager.FireEvent(
				new EventSendAnalyticsEvent(this,
					ServicesManager.AnalyticsEvent.Sellerio_DetectedBy_SecurityScanner,
					new Dictionary<string, object>
					{
						{ "Level", "" + (Singleton<GameManager>.Instance.CurrentLevelIndex + 1) }
					}
				)
			);
		}
	}

	private void sensors_Undetected(Sensor sensor, GameObject other)
	{
		Sellerio sellerio = other.GetComponent<Sellerio>();
		if (sellerio != null)
		{
			this.alerted = false;
			EventManager.FireEvent(new IntruderLostAlarmEvent(this, sellerio.CachedTransform.position));
		}
	}

	public void Update()
	{
		if (LevelSerializer.IsDeserializing) return; // Don't run this code if the game is being deserialized.

		// Function is checked every frame, so outside changes such as PowerGeneratorController's
		// take effect on the next frame. Neither branch touches time or intervalIndex, so Flicker
		// later resumes with the values they held.
		if (this.Function == SecurityScannerFunction.On)
		{
			// Turn scanner on.
			if (this.state != SecurityScannerState.On)
			{
				this.EnableSensor();
				this.state = SecurityScannerState.On;
				if (this.SecurityScannerAudioSource != null)
					this.SecurityScannerAudioSource.Play();
			}
			return;
		}

		if (this.Function == SecurityScannerFunction.Off)
		{
			// Turn scanner off.
			if (this.state != SecurityScannerState.Off)
			{
				this.DisableSensor();
				this.state = SecurityScannerState.Off;
				if (this.SecurityScannerAudioSource != null)
					this.SecurityScannerAudioSource.Stop();
			}
			return;
		}

		this.time += Time.deltaTime;
		// The particle emitter is switched back on whenever Flicker runs, even after the On or Off
		// setup in Awake disabled it.
		if (_particles != null && !_particles.IsEnabled)
			_particles.IsEnabled = true;

		if (this.state == SecurityScannerState.Initiating)
		{
			// Initiating keeps the sensor off until InitialDelay has passed (8 s by default), then
			// starts the first On phase with the timer reset.
			if (time < this.InitialDelay) return;
			time = 0f;
			this.state = SecurityScannerState.On;
			this.EnableSensor();
			if (this.SecurityScannerAudioSource != null)
				this.SecurityScannerAudioSource.Play();
			return;
		}

		// The comparison is strict, so a phase ends on the first frame its time exceeds the entry.
		if (this.time > this.OnOffIntervals[this.intervalIndex])
		{
			this.time = 0f;
			switch (this.state)
			{
				case SecurityScannerState.Initiating:
					break;

				case SecurityScannerState.On:
					this.state = SecurityScannerState.Off;
					this.DisableSensor();
					if (this.SecurityScannerAudioSource != null)
						this.SecurityScannerAudioSource.Stop();
					break;

				case SecurityScannerState.Off:
					this.state = SecurityScannerState.On;
					this.EnableSensor();

					if (this.SecurityScannerAudioSource != null)
					{
						// Stop before Play restarts the clip from its beginning for each On phase.
						this.SecurityScannerAudioSource.Stop();
						this.SecurityScannerAudioSource.Play();
					}
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			this.intervalIndex++;
			// Wrap around so the schedule repeats indefinitely.
			if (this.intervalIndex == this.OnOffIntervals.Length)
			{
				this.intervalIndex = 0;
			}
		}
	}
}
