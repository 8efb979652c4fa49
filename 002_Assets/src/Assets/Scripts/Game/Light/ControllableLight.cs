/*
 * Sets out a powered light that switches on and off with an optional count of spark particles.
 */
using UnityEngine;

public abstract class ControllableLight : GameBaseBehaviour, IPowered
{
	public abstract bool IsOn { get; }

	public abstract bool IsPowered { get; set; }

	public abstract void TurnOn(int sparkles = 0);

	public abstract void TurnOff(int sparkles = 0);
}
