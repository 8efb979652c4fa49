/*
 * Makes a light that shines only when it is both switched on and powered. The on and power flags,
 * and the light intensities captured at first start, are serialized. Every change goes through
 * resolve, which swaps the lamp material and sets each Light's intensity to its captured value or
 * to 0. TurnOn and TurnOff can also emit a number of spark particles.
 */
using UnityEngine;

public class RegularLight : ControllableLight
{
	[SerializeThis]
	protected bool _on;

	[SerializeThis]
	protected bool _powered;

	public Material _materialOn;

	public Material _materialOff;

	public bool DefaultOn = true;

	public bool DefaultPowered = true;

	protected Transform _lamp;

	/// <summary>
	/// Candidate names for the lamp mesh, tried in order; the first child found is used.
	/// </summary>
	private string[] LightLampNames = new string[4] { "Light00Lamp", "Light01Lamp", "Light02Lamp", "Spotlight00Lamp" };

	protected Light[] _lights;

	/// <summary>
	/// The first-start intensity of each child Light, in the same order as _lights. A lit light is
	/// restored to these values.
	/// </summary>
	[SerializeThis]
	protected float[] _lightIntensities;

	protected ParticleSystem _particleSystem;

	public override bool IsOn
	{
		get
		{
			return _on;
		}
	}

	public override bool IsPowered
	{
		get
		{
			return _powered;
		}
		set
		{
			_powered = value;
			resolve(0);
		}
	}

	/// <summary>
	/// Returns the first child found in the order of names, or null if none match. In that case
	/// resolve skips the material swap.
	/// </summary>
	protected Transform FindLightPart(Transform parent, string[] names)
	{
		Transform result = null;
		foreach (string childName in names)
		{
			result = FindChildRecursive(parent, childName);
			if (result) break;
		}
		return result;
	}

	protected override void Awake()
	{
		base.Awake();
		_lamp = FindLightPart(CachedTransform, LightLampNames);
		_particleSystem = GetComponentInChildren<ParticleSystem>();
		_lights = GetComponentsInChildren<Light>();
		if (!this.IsBeingDeserialized())
		{
			_lightIntensities = new float[_lights.Length];
			for (int i = 0; i < _lightIntensities.Length; i++)
			{
				_lightIntensities[i] = _lights[i].intensity;
			}
		}
	}

	public void Initialize(float time)
	{
	}

	private void Start()
	{
		if (!this.IsBeingDeserialized())
		{
			_on = DefaultOn;
			_powered = DefaultPowered;
			resolve(0);
		}
	}

	public override void TurnOn(int sparkles = 0)
	{
		_on = true;
		resolve(sparkles);
	}

	public override void TurnOff(int sparkles = 0)
	{
		_on = false;
		resolve(sparkles);
	}

	protected virtual void resolve(int sparkles)
	{
		if (_lamp != null)
		{
			// For example, TurnOff(5) on a lit light gives it the off material, sets every
			// intensity to 0 and emits 5 sparks. A count of 0 emits nothing.
			_lamp.renderer.material = ((!IsOn || !IsPowered) ? _materialOff : _materialOn);
		}
		for (int i = 0; i < _lights.Length; i++)
		{
			_lights[i].intensity = ((!IsOn || !IsPowered) ? 0f : _lightIntensities[i]);
		}
		if (_particleSystem != null && sparkles > 0)
		{
			_particleSystem.Emit(sparkles);
		}
	}
}
