/*
 * Makes a cable that kills Sellerio on contact while it is both powered and active, with sound,
 * particles and a flickering light showing that live state. Setting IsPowered or IsActive,
 * including through Trigger, calls Resolve, which syncs the effects and the detector subscription
 * to the two flags. Awake takes the flags from PoweredFromStart and ActiveFromStart unless the
 * object is being restored from a save. In that case Start skips Resolve and OnDeserialized calls
 * it on the saved flags.
 */
using System;
using UnityEngine;

public class ElectricCable : KillSellerioWithDelay, IPowered, ITriggerableByProxy
{
    protected System.Random _random;

    public AudioSource AudioElectricity;

    TriggerHelper _detector;
    ParticleSystem _particles;
    ParticleSystem _particlesAuxiliary;
    Light _lightSource;

    public bool PoweredFromStart = true;
    public bool ActiveFromStart = true;

    private bool _triggerEnabled = true;

    [SerializeThis]
    private int triggerState;

    public int TriggerState
    {
        get { return triggerState; }
        set { triggerState = value; }
    }

    [SerializeThis]
    private bool _powered;
	public bool IsPowered
	{
		get { return _powered; }
        set
        {
            _powered = value;
            Resolve();
        }
	}

    [SerializeThis]
    private bool _active;
    public bool IsActive
    {
        get { return _active; }
        set
        {
            _active = value;
            Resolve();
        }
    }


	protected override void Awake()
	{
		base.Awake();

	    _random = new System.Random();

        // Detector, Particles and Light children are looked up by name; ParticlesAuxiliary is the
        // only one allowed to be missing.
        _detector = FindChildRecursive("Detector").GetComponent<TriggerHelper>();
        _particles = FindChildRecursive("Particles").GetComponent<ParticleSystem>();
        _lightSource = FindChildRecursive("Light").GetComponent<Light>();

	    var particlesAuxiliary = FindChildRecursive("ParticlesAuxiliary");
        _particlesAuxiliary = particlesAuxiliary != null ? particlesAuxiliary.GetComponent<ParticleSystem>() : null;

	    // When restoring from a save, the serialized _powered and _active are kept instead of the
	    // start defaults.
	    if (this.IsBeingDeserialized())
		{
			return;
		}

		_powered = PoweredFromStart;
	    _active = ActiveFromStart;
	}

	void Start()
	{
		if (this.IsBeingDeserialized())
		{
			return;
		}

	    Resolve();
	}

	void OnDeserialized()
	{
		Resolve();
	}

	private void Resolve()
	{
	    // triggerState mirrors IsActive as 1 or 0, matching the odd/even mapping in Trigger.
	    triggerState = IsActive ? 1 : 0;

		// Unsubscribing first keeps the handler attached at most once across repeated Resolve
		// calls, and leaves it detached while the cable is off.
		_detector.TriggerEnter -= detectorTriggerEnter;

		if (IsActive && IsPowered)
		{
		    // Play is skipped when the clip is already playing, so repeated resolves don't restart
		    // it.
		    if (AudioElectricity != null && !AudioElectricity.isPlaying)
		    {
		        AudioElectricity.Play();
		    }

		    if (_detector != null)
		    {
		        _detector.TriggerEnter += detectorTriggerEnter;
		    }

            if (_particles != null)
            {
                _particles.enableEmission = true;
            }

            if (_particlesAuxiliary != null)
            {
                _particlesAuxiliary.enableEmission = true;
            }
        }
		else
		{
            if (AudioElectricity != null)
            {
                AudioElectricity.Stop();
            }

            if (_particles != null)
            {
                _particles.enableEmission = false;
            }

            if (_particlesAuxiliary != null)
            {
                _particlesAuxiliary.enableEmission = false;
            }
        }
    }

	void detectorTriggerEnter(TriggerHelper sender, Collider other)
	{
		if (!IsPowered || !IsActive)
		{
			return;
		}

		// The detector expects a collider on a child of the Sellerio object, so the component is
		// looked up on the collider's parent.
		var parent = other.transform.parent;

		if (parent == null)
		{
			return;
		}
		
		var sellerio = parent.GetComponent<Sellerio>();

		if (sellerio == null)
		{
			return;
		}

		// An already killed Sellerio is skipped, so capture and KillSellerio run once per death.
		if (!(sellerio.CurrentState is SellerioKilled))
        {
            sellerio.Capture(true);

            KillSellerio();
        }
	}

    protected void Update()
    {
        base.Update();

        // While live, the light flickers to a random intensity in [0.5, 1.5) every frame;
        // otherwise it stays at zero.
        _lightSource.intensity = 0;

        if (IsPowered && IsActive)
        {
            _lightSource.intensity = 0.5f + (float)_random.NextDouble();
        }
	}

    public bool TriggerEnabled
    {
        get
        {
            return _triggerEnabled;
        }
        set
        {
            _triggerEnabled = value;
        }
    }

    public bool Trigger(int triggerState)
    {
        // Odd states activate and even states deactivate, e.g. 3 turns the cable on and 4 turns it
        // off; the call always reports success.
        if (triggerState%2 == 0)
        {
            IsActive = false;
        }
        else
        {
            IsActive = true;
        }
        
        return true;
    }
}
