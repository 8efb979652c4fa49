/*
 * Flashes a light and emits particle bursts at random. Each frame one roll in [0,1) is scaled by
 * Multiplier and compared with 1 - BurstChance. A hit pulls the light toward Multiplier *
 * MaxIntensity and splits a burst of particles randomly among the child particle systems. A miss
 * fades the light at Multiplier * MaxIntensity per second.
 */
using System;
using UnityEngine;

public class RandomParticleBurstEmiter : GameBaseBehaviour
{
	private System.Random _random;

	private Light _light;

	private ParticleSystem[] _particleSystems;

	private float _invBurstChance;

	[SerializeThis]
	public bool IsEnabled = true;

	public AudioSource ParticleBurstAudio;

	public int MaxBurstSize = 25;

	public float MaxIntensity = 2f;

	public float BurstChance = 0.25f;

	private float _multiplier = 1f;

	public float Multiplier
	{
		get
		{
			return _multiplier;
		}
		set
		{
			_multiplier = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_random = new System.Random();
		_light = GetComponentInChildren<Light>();
		_particleSystems = base.transform.GetAllComponentsInChildren<ParticleSystem>();
		Initialize();
	}

	private void Start()
	{
		// On restore, a burst source that is still enabled restarts its audio here.
		if (this.IsBeingDeserialized() && IsEnabled && ParticleBurstAudio != null)
		{
			ParticleBurstAudio.Play();
		}
	}

	protected void Initialize()
	{
		// Clamping to [0,1] keeps the miss threshold between 0 and 1.
		BurstChance = Math.Max(0f, Math.Min(1f, BurstChance));
		_invBurstChance = 1f - BurstChance;
	}

	private void OnDeserialized()
	{
		Initialize();
	}

	private void Update()
	{
		if (LevelSerializer.IsDeserializing)
		{
			return;
		}
		if (!IsEnabled)
		{
			return;
		}
		float roll = (float)_random.NextDouble();
		if (roll * Multiplier > _invBurstChance)
		{
			// Strength is how far the roll passes the threshold. With BurstChance 0.25 the
			// threshold is 0.75, so a roll of 0.85 at Multiplier 1 gives (0.85-0.75)/(1-0.75) =
			// 0.4. That means 10 particles when MaxBurstSize is 25.
			float strength = (roll * Multiplier - _invBurstChance) / (Multiplier - _invBurstChance);
			if (_light != null)
			{
				_light.intensity += (Multiplier * MaxIntensity - _light.intensity) * strength;
			}
			if (_particleSystems != null && _particleSystems.Length > 0)
			{
				int[] burstSizes = new int[_particleSystems.Length];
				int remaining = (int)(Multiplier * MaxBurstSize * strength);
				while (remaining > 0)
				{
					// Each pass gives a random share, possibly zero, of what is left to a random
					// system until every particle is placed.
					int count = _random.Next(remaining + 1);
					burstSizes[_random.Next(_particleSystems.Length)] += count;
					remaining -= count;
				}
				for (int i = 0; i < _particleSystems.Length; i++)
				{
					_particleSystems[i].particleSystem.Emit(burstSizes[i]);
				}
			}
		}
		else if (_light != null)
		{
			_light.intensity = Math.Max(0f, _light.intensity - Multiplier * MaxIntensity * Time.deltaTime);
		}
	}
}
