/*
 * Bobs the renderer's transform up and down around its starting height along a sine curve. The
 * amplitude is 0.1 and the rate is 1 radian per second.
 */
using System;
using UnityEngine;

public class TrashDumperCeiling : GameBaseBehaviour
{
	private float y;

	private float speed = 1f;

	private float amount = 0.1f;

	private bool evenodd = true;

	private void Start()
	{
		y = base.renderer.transform.position.y;
	}

	private void Update()
	{
		base.renderer.transform.position = new Vector3(base.renderer.transform.position.x, y + (float)Math.Sin(Time.time * speed) * amount, base.renderer.transform.position.z);
	}
}
