/*
 * Marks a floor collider whose Echo flag CharacterMovement copies to Sellerio.
 */
using UnityEngine;

public class FloorEcho : GameBaseBehaviour 
{
	public bool Echo = true;
}
