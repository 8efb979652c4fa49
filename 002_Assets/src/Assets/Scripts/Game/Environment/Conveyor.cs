/*
 * While type is Generating, spawns the prefabs in objects in turn, wrapping back to the first,
 * half a unit above this object and under DynamicObjects. The first spawn happens on the first
 * such frame; later spawns come every interval seconds.
 */
using UnityEngine;

public class Conveyor : GameBaseBehaviour
{
	public ConveyorGenerationType type;

	public GameObject[] objects;

	public float randomRotation;

	private float time;

	public float interval = 20f;

	private int curIdx;

	private bool first = true;

	private void Update()
	{
		if (type != ConveyorGenerationType.Generating)
		{
			return;
		}
		time += Time.deltaTime;
		if (!(time >= interval) && !first)
		{
			return;
		}
		if (first)
		{
			first = false;
		}
		else
		{
			// Subtracting keeps the overshoot: with interval 20 and time 20.3, the next spawn is
			// due 19.7 seconds later.
			time -= interval;
		}
		GameObject spawned = (GameObject)Object.Instantiate(objects[curIdx]);
		spawned.transform.position = CachedTransform.position + new Vector3(0f, 0.5f, 0f);
		spawned.transform.localEulerAngles += new Vector3(0f, Random.Range(-1f, 1f) * randomRotation, 0f);
		spawned.transform.parent = DynamicObjects.gameObjectTransform;
		curIdx++;
		curIdx %= objects.Length;
	}
}
