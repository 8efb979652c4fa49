/*
 * Makes every ControllableLight found under this object at start flicker at random. Each frame a
 * lit light may be switched off and given a random deadline up to 2.5 seconds ahead; once that
 * deadline passes it is switched on again. Start fills the parallel _enabled and _time lists,
 * which Update reads by the same index as _lights.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Random = System.Random;

public class FlickeringLights : GameBaseBehaviour
{
	private ControllableLight[] _lights;
	private List<bool> _enabled;
    private List<float> _time;

    private Random _random;

    public double TurnOffChance = 0.95;

    private Transform FindChildRecursive(Transform transform, string name)
    {
        var queue = new Queue<Transform>();
        queue.Enqueue(transform);
        while (queue.Count > 0)
        {
            var c = queue.Dequeue();
            if (c.name == name)
                return c;
            foreach (Transform t in c)
                queue.Enqueue(t);
        }
        return null;
    }

	void Start()
	{
        _random = new Random();
		_enabled = new List<bool>();
	    _time = new List<float>();

        _lights = gameObject.GetComponentsInChildren<ControllableLight>();
	    
        foreach (var light in _lights)
	    {
		    // Adding one entry per light keeps the three collections the same length, so one index
		    // addresses all of them.
		    _enabled.Add(true);
		    _time.Add(0.0f);
	    }
	}
	
	// Update is called once per frame
	void Update ()
	{
        for(var i = 0; i < _lights.Length; i++)
        {
            var chance = _random.NextDouble();

	        if (_enabled[i])
	        {
                // NextDouble is in [0, 1), so with the default 0.95 a lit light goes dark on about
                // 95 of every 100 frames, and a value of 1 or more turns it off on every frame it
                // is lit.
                if (chance < TurnOffChance)
                {
                    _time[i] = Time.time + (2.5f * (float)_random.NextDouble());
                    // Next(5, 15) passes an integer from 5 to 14 inclusive.
                    _lights[i].TurnOff(_random.Next(5, 15));
                    _enabled[i] = false;
		        }
	        }
	        else if (Time.time > _time[i])
	        {
		        _lights[i].TurnOn(0);
		        _enabled[i] = true;
	        }
	    }
    }
}
