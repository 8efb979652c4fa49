/*
 * Spins up to three fan rotors at randomly wandering speeds, each now and then coasting down for a
 * few seconds. The audio volume follows the speed of the first rotor found.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AirConditioning : GameBaseBehaviour 
{
	public AudioSource AirConditioningAudio;

	private List<Transform> _rotors;
	private List<float> _speeds;
	private List<float> _angles;
	private List<float> _times;
	private System.Random _random;

	protected override void Awake()
	{
		base.Awake();
		
		var names = new string[3] { "RotorA", "RotorB0", "RotorB1" };

		_random = new System.Random();

		_rotors = new List<Transform>();
		_speeds = new List<float>();
		_times = new List<float>();
		_angles = new List<float>();

		for (int i = 0; i < names.Length; i++)
		{
			var rotor = FindChildRecursive(names[i]);
			// Missing rotors are skipped, so the four lists stay index-aligned over found rotors
			// only.
			if (rotor != null)
			{
				_rotors.Add(rotor);
				_speeds.Add(0.1f + 1.9f*(float)_random.NextDouble());
				_times.Add(0);
				_angles.Add(0);

			}
		}
	}


	// Use this for initialization
	void Start () {
		AirConditioningAudio.Play ();

	}
        
	public void Update()
	{
		for (int i = 0; i < _rotors.Count; i++)
		{
			if (_times[i] > 0)
			{
				_speeds[i] -= Time.deltaTime*0.25f;
                
				_times[i] -= Time.deltaTime;
			}
			else
			{
				// Each frame has a 0.005 chance to start a slowdown of 2 to 4 seconds at 0.25 per
				// second. Otherwise the speed drifts by -0.25 to +0.75 per second, so it rises on
				// average.
				if (_random.NextDouble() < 0.005f)
				{
						_times[i] = 2 + 2*(float)_random.NextDouble();
				}
                
				_speeds[i] += Time.deltaTime*((float)_random.NextDouble() - 0.25f);
			}

			_speeds[i] = Mathf.Clamp(_speeds[i], 0.0f, 2.0f);
            // Speed is in turns per second, so at 2 a rotor gains 720 degrees each second.
            _angles[i] += Time.deltaTime * 360 * _speeds[i];
			while (_angles[i] > 360)
				_angles[i] -= 360;

			_rotors[i].localEulerAngles = new Vector3(_angles[i], 90, 90);
		}

		AirConditioningAudio.volume = _speeds [0];
	}
}
