/*
 * Runs a rotating alarm beacon. While enabled, its "LightSources" child spins about world Y at
 * RotationSpeed degrees per second. UpdateEnabled applies the enabled flag to the looping sound,
 * the brightness of the parent's material colour, and each light together with its "cylinder"
 * child. OnDeserialized calls it again so restored state is shown.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Props
{
	public class AlarmLight : GameBaseBehaviour
	{
		[SerializeThis]
		private bool _isEnabled = true;

		public float RotationSpeed;

		private Material _emissiveMaterial;

		private Transform _lightSources;

		private Light[] _lights;

		private GameObject[] _volumes;

		private AudioSource _alarmSound;

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				// Setting the current value does nothing, so the visuals are refreshed only on
				// real changes.
				if (value == _isEnabled)
				{
					return;
				}
				_isEnabled = value;
				UpdateEnabled();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			_alarmSound = GetComponent<AudioSource>();
			_lightSources = FindChildRecursive("LightSources");
			_emissiveMaterial = _lightSources.parent.renderer.material;
			_lights = _lightSources.GetComponentsInChildren<Light>();
			_volumes = new GameObject[_lights.Length];
			for (int i = 0; i < _lights.Length; i++)
			{
				// Every light must have a child named "cylinder". _volumes[i] always belongs to
				// _lights[i].
				_volumes[i] = _lights[i].transform.FindChild("cylinder").gameObject;
			}
			if (!this.IsBeingDeserialized())
			{
				// The field starts true, so this false is a real change and runs UpdateEnabled. A
				// restored beacon gets that refresh from OnDeserialized instead.
				IsEnabled = false;
			}
		}

		private void OnDeserialized()
		{
			UpdateEnabled();
		}

		protected void UpdateEnabled()
		{
			if (_isEnabled && _alarmSound != null)
			{
				_alarmSound.Play();
			}
			else if (!_isEnabled && _alarmSound != null)
			{
				_alarmSound.Stop();
			}
			_emissiveMaterial.SetColor("_Color", _isEnabled ? new Color(1f, 1f, 1f, 1f) : new Color(0.1f, 0.1f, 0.1f, 1f));
			if (_lights != null && _volumes != null)
			{
				for (int i = 0; i < _lights.Length; i++)
				{
					_lights[i].enabled = _isEnabled;
					_volumes[i].SetActive(_isEnabled);
				}
			}
		}

		private void Update()
		{
			if (!LevelSerializer.IsDeserializing && _lightSources != null && IsEnabled)
			{
				_lightSources.rotation *= Quaternion.AngleAxis(Time.deltaTime * RotationSpeed, new Vector3(0f, 1f, 0f));
			}
		}
	}
}
