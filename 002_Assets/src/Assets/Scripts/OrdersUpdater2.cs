/*
 * Volumetric light that fades in or out at 0.5 per second according to IsEnabled, using its own
 * material copy. The light object is deactivated once intensity reaches 0. The enabled flag and
 * intensity are saved fields.
 */
using UnityEngine;

public class OrdersUpdater2 : GameBaseBehaviour, IEnableable
{
	public GameObject VolumetricLight;

	[SerializeThis]
	private bool _volumetricLightEnabled;
	[SerializeThis]
	private float _volumetricLightIntensity;

	private Material _volumetricLightMaterial;

	private Color _volumetricLightColor;

	public bool EnabledFromStart = true;

	public bool IsEnabled
	{ 
		get
		{
			return _volumetricLightEnabled;
		}
		set
		{
			_volumetricLightEnabled=value;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		_volumetricLightMaterial = new Material(VolumetricLight.renderer.material);
		_volumetricLightColor = _volumetricLightMaterial.GetColor("_LightColor");
		// Uses whatever intensity the field holds now; for a fresh instance it is overwritten
		// below.
		_volumetricLightMaterial.SetColor("_LightColor", _volumetricLightColor * _volumetricLightIntensity);
		VolumetricLight.renderer.material = _volumetricLightMaterial;

		if (this.IsBeingDeserialized ()) {
			return;
		}		
		
		_volumetricLightEnabled = EnabledFromStart;
		// A fresh instance starts fully on or off with no initial fade.
		_volumetricLightIntensity = _volumetricLightEnabled ? 1f : 0f;
		_volumetricLightMaterial.SetColor("_LightColor", _volumetricLightColor * _volumetricLightIntensity);
	}
		
	public void Update()
	{
		if (LevelSerializer.IsDeserializing) {
			return;
		}

		_volumetricLightIntensity += (_volumetricLightEnabled ? 0.5f : -0.5f) * Time.deltaTime;

		_volumetricLightIntensity = Mathf.Clamp01(_volumetricLightIntensity);
		_volumetricLightMaterial.SetColor("_LightColor", _volumetricLightColor * _volumetricLightIntensity);

		// Deactivated only at exactly 0, after a complete fade-out, and reactivated as soon as
		// intensity rises.
		VolumetricLight.SetActive (_volumetricLightIntensity > 0f);
	}
}
