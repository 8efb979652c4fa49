/*
 * Switches a generator's power on for trigger state 1 and off for any other state. ResolveMaterial
 * applies the effective power, which needs PowerEnabled and no temporary outage, to several
 * targets. It swaps the generator between its emissive and a diffuse material with the same
 * texture, sets child lights to 0.33 or 0, powers every IPowered gathered in Awake, and toggles a
 * lightmap set. With Flicker on, Update alternates random up and down periods, and each switch
 * runs ResolveMaterial again. Real changes to PowerEnabled also fire enabled or disabled events
 * and start or stop the online sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerGenerator : Triggerable
{
	private const float _lightIntensity = 0.33f;

	public LightmapManager LightmapManager;

	public string LightmapSetName = string.Empty;

	public bool LightmapInvertActivation;

	public List<GameObject> PoweredObjectCollectionsList = new List<GameObject>();

	public List<GameObject> PoweredObjectsList = new List<GameObject>();

	public bool Flicker;

	public float MinDownTime = 1f;

	public float MaxDownTime = 2f;

	public float MinUpTime = 5f;

	public float MaxUpTime = 10f;

	[SerializeThis]
	private bool _powerEnabled = true;

	public bool DefaultPowerEnabled = true;

	public AudioSource PowerGeneratorOnline;

	private System.Random _random;

	private Light[] _lights;

	private Transform _powerGenerator;

	private Material _emissiveMaterial;

	private Material _diffuseMaterial;

	private List<IPowered> _poweredObjects;

	[SerializeThis]
	private bool _temporaryDown;

	[SerializeThis]
	private float _time;

	public bool PowerEnabled
	{
		get
		{
			return _powerEnabled;
		}
		private set
		{
			if (_powerEnabled != value)
			{
				_powerEnabled = value;
				ResolveMaterial();
				if (_powerEnabled)
				{
					EventManager.FireEvent(new PowerGeneratorEnabled(this));
					PowerGeneratorOnline.Play();
				}
				else
				{
					EventManager.FireEvent(new PowerGeneratorDisabled(this));
					PowerGeneratorOnline.Stop();
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_random = new System.Random();
		_lights = GetComponentsInChildren<Light>();
		_powerGenerator = FindChildRecursive("PowerGenerator");
		// The generator keeps its own copy of its starting material so it can switch back to it
		// after showing the diffuse one.
		_emissiveMaterial = new Material(_powerGenerator.renderer.material);
		_diffuseMaterial = new Material(Shader.Find("Mobile/Diffuse"));
		_diffuseMaterial.mainTexture = _emissiveMaterial.mainTexture;
		_poweredObjects = new List<IPowered>();
		foreach (GameObject poweredObjectCollection in PoweredObjectCollectionsList)
		{
			for (int i = 0; i < poweredObjectCollection.transform.childCount; i++)
			{
				// Each direct child of every collection adds its IPowered, as does each object in
				// PoweredObjectsList.
				_poweredObjects.Add(poweredObjectCollection.transform.GetChild(i).gameObject.GetInterfaceComponent<IPowered>());
			}
		}
		foreach (GameObject poweredObject in PoweredObjectsList)
		{
			_poweredObjects.Add(poweredObject.GetInterfaceComponent<IPowered>());
		}
	}

	private void Start()
	{
		if (!this.IsBeingDeserialized())
		{
			// Setting the field to the opposite value first makes the setter see a change. Startup
			// therefore always applies materials, events and sound.
			_powerEnabled = !DefaultPowerEnabled;
			PowerEnabled = DefaultPowerEnabled;
			base.TriggerState = (PowerEnabled ? 1 : 0);
		}
	}

	private void OnDeserialized()
	{
		ResolveMaterial();
	}

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		if (triggerState == 0)
		{
			PowerEnabled = false;
		}
		else
		{
			PowerEnabled = true;
		}
		return true;
	}

	private void ResolveMaterial()
	{
		_powerGenerator.renderer.material = ((PowerEnabled && !_temporaryDown) ? _emissiveMaterial : _diffuseMaterial);
		for (int i = 0; i < _lights.Length; i++)
		{
			_lights[i].intensity = ((PowerEnabled && !_temporaryDown) ? _lightIntensity : 0f);
		}
		foreach (IPowered poweredObject in _poweredObjects)
		{
			poweredObject.IsPowered = PowerEnabled && !_temporaryDown;
		}
		if (LightmapManager == null)
		{
			return;
		}
		// Without LightmapInvertActivation, the set is active only while power is effectively off.
		// Inverting swaps this.
		if (PowerEnabled && !_temporaryDown)
		{
			if (LightmapInvertActivation)
			{
				LightmapManager.Activate(LightmapSetName);
			}
			else
			{
				LightmapManager.Deactivate(LightmapSetName);
			}
		}
		else if (LightmapInvertActivation)
		{
			LightmapManager.Deactivate(LightmapSetName);
		}
		else
		{
			LightmapManager.Activate(LightmapSetName);
		}
	}

	private void Update()
	{
		if (LevelSerializer.IsDeserializing || !Flicker)
		{
			return;
		}
		// The timer starts at 0 on a new generator, so with Flicker on the first frame already
		// starts an outage. Outages keep cycling even while PowerEnabled is false.
		_time -= Time.deltaTime;
		if (_temporaryDown)
		{
			if (!(_time < 0f))
			{
				return;
			}
			_temporaryDown = false;
			// Up time is uniform in [MinUpTime, MaxUpTime): with 5, 10 and a draw of 0.4, power
			// stays up 7 seconds.
			_time = MinUpTime + (float)_random.NextDouble() * (MaxUpTime - MinUpTime);
		}
		else
		{
			if (!(_time < 0f))
			{
				return;
			}
			_temporaryDown = true;
			_time = MinDownTime + (float)_random.NextDouble() * (MaxDownTime - MinDownTime);
		}
		ResolveMaterial();
	}
}
