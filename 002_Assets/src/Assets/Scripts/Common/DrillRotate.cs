/*
 * Spins four child drill parts every frame at Speed degrees per second. Drill1 and Drill3 turn one
 * way about local z, and Drill2 and Drill4 turn the opposite way.
 */
using UnityEngine;

public class DrillRotate : GameBaseBehaviour
{
	public int Speed = 40;

	private Transform drillPart1;

	private Transform drillPart2;

	private Transform drillPart3;

	private Transform drillPart4;

	private float t;

	private void Start()
	{
		drillPart1 = FindChildRecursive(base.transform, "Drill1");
		drillPart2 = FindChildRecursive(base.transform, "Drill2");
		drillPart3 = FindChildRecursive(base.transform, "Drill3");
		drillPart4 = FindChildRecursive(base.transform, "Drill4");
	}

	private void Update()
	{
		// t grows without wrapping and is written straight into the z Euler angle.
		t += Time.deltaTime * Speed;
		Vector3 localEulerAngles = drillPart1.localEulerAngles;
		localEulerAngles.z = t;
		drillPart1.localEulerAngles = localEulerAngles;
		drillPart3.localEulerAngles = localEulerAngles;
		localEulerAngles.z = 0f - t;
		drillPart2.localEulerAngles = localEulerAngles;
		drillPart4.localEulerAngles = localEulerAngles;
	}
}
