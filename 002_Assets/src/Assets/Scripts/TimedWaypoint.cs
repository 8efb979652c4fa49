/*
 * Serializable pair of a waypoint Transform and a float time value.
 */
using System;
using UnityEngine;

[Serializable]
public class TimedWaypoint
{
	public Transform WP;

	public float Time;
}
