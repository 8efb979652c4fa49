/*
 * Supplies a normalized floor normal that CharacterMovement uses in place of contact normals,
 * unless DontUse is set.
 */
using UnityEngine;
using System;

public class FloorNormal : GameBaseBehaviour 
{
	public bool DontUse;
	public Vector3 Normal = Vector3.up;

	void Start()
	{
		Normal.Normalize();
	}
}
