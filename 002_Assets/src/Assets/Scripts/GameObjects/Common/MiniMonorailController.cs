using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns RailCars at generator end points on a timer and keeps each car in exactly one of the used
/// or available lists.
/// </summary>
public class MiniMonorailController : Triggerable
{
    public override GameObject CameraTarget
    {
        get
        {
            // The camera follows the first available car, or this object when none is left.
            return (_availableCars.Count > 0) ? _availableCars[0].gameObject : gameObject;
        }
    }

    //  Inspector
    /// <summary>
    /// Specifies if generators were set manually and overrides the generators found in the scene. Not required.
    /// </summary>
    public List<RailEndPoint> Generators;
    /// <summary>
    /// Specifies RailCars which are used and managed by this object.
    /// </summary>
    public List<RailCar> Cars;
    /// <summary>
    /// Initial minimal delay between car appearances in seconds
    /// </summary>
    public float MinimalDelay = 5f;
    /// <summary>
    /// Specifies if the cars are enabled on load or not.
    /// </summary>
    public bool EnabledFromStart = true;
    /// <summary>
    /// First car generation timer starts with minimal delay reduced by this taken seconds
    /// </summary>
    public float InitialDelay;

    public bool DelayAfterGenerate;

    //  Private
    private List<RailEndPoint> _generators;
    private List<RailEndPoint> _destroyers;

    private List<RailCar> _availableCars;
    private List<RailCar> _usedCars;

    private System.Random _random;

    [SerializeThis]
    private bool _enabled;
    [SerializeThis]
    private float _time;
    [SerializeThis]
    private bool _block;

    protected override void Awake()
    {
        base.Awake();

        _random = new System.Random();
        _generators = new List<RailEndPoint>();
        _destroyers = new List<RailEndPoint>();
        RailEndPoint[] endPoints = FindObjectsOfType<RailEndPoint>();
        // Generators set in the inspector replace the scene search. Destroyers always come from
        // the scene.
        if (Generators == null || Generators.Count == 0)
        {
            for (int i = 0; i < endPoints.Length; i++)
            {
                if (endPoints[i].Generator)
                {
                    _generators.Add(endPoints[i]);
                }
            }
        }
        else
        {
            _generators.AddRange(Generators);
        }
        for (int i = 0; i < endPoints.Length; i++)
        {
            if (endPoints[i].Destroyer)
            {
                _destroyers.Add(endPoints[i]);
            }
        }

        _usedCars = new List<RailCar>();
        _availableCars = new List<RailCar>();

        for (int i = 0; i < Cars.Count; i++)
        {
            // Controller is assigned before the deserialization check so restored cars can call
            // ResolveCar.
            Cars[i].Controller = this;
        }


        if (this.IsBeingDeserialized())
        {
            return;
        }

        // Generation fires once _time exceeds MinimalDelay, so the first car comes after
        // InitialDelay seconds. For example, 5 and 2 start the timer at 3, and the first car
        // appears 2 s later.
        _time = MinimalDelay - InitialDelay;
        _block = false;
        _enabled = EnabledFromStart;
        TriggerState = _enabled ? 1 : 0;

        ResolveCars();
    }

    private void OnDeserialized()
    {
        ResolveCars();
    }

    private void ResolveCars()
    {
        for (int i = 0; i < Cars.Count; i++)
        {
            ResolveCar(Cars[i]);
        }
    }

    public void ResolveCar(RailCar car)
    {
        // Removing from both lists before adding keeps a car from being listed twice when resolved
        // again after a load.
        _usedCars.Remove(car);
        _availableCars.Remove(car);
        (car.IsUsed ? _usedCars : _availableCars).Add(car);
    }

    public void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        //  Do not do anything if it's not enabled
        if (!_enabled)
        {
            return;
        }

        //  Accumulate timer
        _time += Time.deltaTime;

        //  Generate another car if:
        //      - Is not blocked
        //      - Minimal delay reached
        //      - There are some generators to generate from
        //      - There are some available cars
        if (!_block && _time > MinimalDelay && _generators.Count > 0 && _availableCars.Count > 0)
        {
            // Generate calls back CarGenerated, which moves this car to the used list, so the next
            // spawn takes another car.
            _availableCars[0].Generate(_generators[_random.Next(_generators.Count)]);
        }
    }

    public void CarGenerated(RailCar car)
    {
        _time = 0f;
        // Without DelayAfterGenerate, spawning stays blocked until a car is destroyed. With it, a
        // new car comes every MinimalDelay.
        _block = !DelayAfterGenerate;

        if (_availableCars.Contains(car))
        {
            _availableCars.Remove(car);
        }
        if (!_usedCars.Contains(car))
        {
            _usedCars.Add(car);
        }
    }

    public void CarDestroyed(RailCar car)
    {
        // In blocking mode the timer restarts at destruction, so the next car waits MinimalDelay
        // after the previous one leaves.
        if (!DelayAfterGenerate)
        {
            _time = 0f;
        }
        _block = false;

        if (_usedCars.Contains(car))
        {
            _usedCars.Remove(car);
        }
        if (!_availableCars.Contains(car))
        {
            _availableCars.Add(car);
        }
    }

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        // Any nonzero state enables spawning. Enabling again while already enabled leaves the
        // timer running.
        if (triggerState == 0)
        {
            _enabled = false;
        }
        else if (!_enabled)
        {
            _enabled = true;
            // Re-enabling restarts the first-car countdown. The result is clamped at zero when
            // InitialDelay exceeds MinimalDelay.
            _time = Math.Max(0f, MinimalDelay - InitialDelay);
        }

        return true;
    }
}
