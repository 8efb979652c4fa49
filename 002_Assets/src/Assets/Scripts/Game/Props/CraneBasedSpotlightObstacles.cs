/*
 * Mirrors a crane's per-position flags: flag i shows or hides ControlledObstacles[i] and activates
 * or deactivates LightmapSets[i]. Indices past either list are ignored for that list. The handler
 * is attached in Awake and detached in OnDestroy, and Start applies DefaultState once so the scene
 * begins in a known arrangement.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraneBasedSpotlightObstacles : GameBaseBehaviour
{
	public PatrolSpotlight Spotlight;

	public MagneticCrane Crane;

	public List<GameObject> ControlledObstacles;

	public List<string> LightmapSets;

	public LightmapManager LightmapManager;

	public bool[] DefaultState;

	private void Awake()
	{
		if (Crane != null)
		{
			Crane.OnPositionsStateChanged += PositionsStateChanged;
		}
	}

	private void Start()
	{
		PositionsStateChanged(null, DefaultState);
	}

	private void OnDestroy()
	{
		if (Crane != null)
		{
			Crane.OnPositionsStateChanged -= PositionsStateChanged;
		}
	}

	private void PositionsStateChanged(object sender, bool[] positionsState)
	{
		// The crane's array sets the loop length, so a short array leaves later obstacles and
		// lightmap sets unchanged.
		for (int i = 0; i < positionsState.Length; i++)
		{
			if (ControlledObstacles != null && i < ControlledObstacles.Count)
			{
				ControlledObstacles[i].SetActive(positionsState[i]);
			}
			if (LightmapManager != null && LightmapSets != null && i < LightmapSets.Count)
			{
				if (positionsState[i])
				{
					LightmapManager.Activate(LightmapSets[i]);
				}
				else
				{
					LightmapManager.Deactivate(LightmapSets[i]);
				}
			}
		}
	}
}
