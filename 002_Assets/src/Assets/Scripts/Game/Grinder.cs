/*
 * A triggerable machine with two states. Running spins both rotors, plays the empty-running sound,
 * turns on the destroyer object and the particles, and turns off the solid grinder collider;
 * stopping does the reverse. Start picks the state from InitialRunning unless a saved level is
 * being restored, in which case OnDeserialized rebuilds the state from the saved running flag.
 * Trigger states 1 and 0 switch the machine, and the destroyer's CatcherDestroyed event stops it.
 */
using System;
using UnityEngine;


public class Grinder : Triggerable
{
	public AudioSource AudioRunningEmpty;
	[SerializeField] public bool InitialRunning = true;
	[SerializeField] private float rotationSpeed = 360.0f;
	[SerializeField] private GameObject grinderCollider;
	[SerializeField] private GameObject destroyer;
	[SerializeField] private Transform rotor1;
	[SerializeField] private Transform rotor2;
	
	[SerializeThis] private bool running;
	
	private ParticleSystem[] particles;
	private DestroyOnTouch destroyerComponent;
    
    public float RotationSpeed
    {
        get
        {
            return rotationSpeed;
        }
    }

	void Start()
	{
		// The array is cached here, so before Start runs it is null and StartGrinder and
		// StopGrinder skip the emitters.
		particles = GetComponentsInChildren<ParticleSystem>();
		
		destroyerComponent = destroyer.GetComponent<DestroyOnTouch>();
		destroyerComponent.CatcherDestroyed += CatcherDestroyed;
		
		// Skip the rest of the start if we are being deserialized
		if (this.IsBeingDeserialized()) return;
		
		if (InitialRunning)
			StartGrinder();
		else
			StopGrinder();
		
		// Keeps the base trigger state in step with the chosen state: 1 for running and 0 for
		// stopped.
		TriggerState = running ? 1 : 0;
	}
	
	private void CatcherDestroyed(object sender, EventArgs e)
	{
		StopGrinder();
	}
	
	private void OnDeserialized()
	{
		if (running) StartGrinder();
		else StopGrinder();
	}
	
	
	
	public void StartGrinder()
	{
		if(AudioRunningEmpty != null)
		{
			AudioRunningEmpty.Play();
		}
		running = true;
		
		// Adjust colliders and renderers
		grinderCollider.SetActive(false);
		destroyer.SetActive(true);
		
		// Start particle effects
		if (particles != null)
		{
			foreach (var emitter in particles)
			{
				emitter.enableEmission = true;
			}
		}
	}
	
	public void StopGrinder()
	{
		if(AudioRunningEmpty != null)
		{
			AudioRunningEmpty.Stop();
		}
		running = false;
		
		// Adjust colliders and renderers
		grinderCollider.SetActive(true);
		destroyer.SetActive(false);
		
		// Stop particle effects
		if (particles != null)
		{
			foreach (var emitter in particles)
			{
				emitter.enableEmission = false;
			}
		}
	}
	
	void Update()
	{
		// Don't move if we are still being deserialized
		if (LevelSerializer.IsDeserializing) return;
		
		if (!running) return;
			
		// The opposite signs make the rotors counter-rotate. At the default 360 degrees per second
		// and 60 frames per second, each rotor turns 6 degrees per frame.
		rotor1.Rotate(0, -RotationSpeed * Time.deltaTime, 0);
		rotor2.Rotate(0, RotationSpeed * Time.deltaTime, 0);
	}
	
	/// <summary>
	/// Switches only when the state actually changes, so a repeated trigger does not restart the
	/// sound. Any value other than 0 or 1 is ignored, and true is returned in every case.
	/// </summary>
	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		if (triggerState == 1 && !running)
		{
			StartGrinder();
		} else if (triggerState == 0 && running)
		{
			StopGrinder();
		}
		
		return true;
	}
}
