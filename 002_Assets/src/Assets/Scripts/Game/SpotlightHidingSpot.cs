/*
 * Start and Update have empty bodies, so this component adds no behaviour of its own.
 */
using UnityEngine;

public class SpotlightHidingSpot : MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{

	}
}
