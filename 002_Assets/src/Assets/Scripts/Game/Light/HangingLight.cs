/*
 * Adds a volumetric "Cylinder" child that is shown only when the light is both on and powered.
 */
using UnityEngine;

public class HangingLight : RegularLight
{
	protected Transform _volumetricLight;

	protected override void Awake()
	{
		base.Awake();
		_volumetricLight = FindChildRecursive("Cylinder");
	}

	protected override void resolve(int sparkles)
	{
		base.resolve(sparkles);
		_volumetricLight.gameObject.SetActive(IsOn && IsPowered);
	}
}
