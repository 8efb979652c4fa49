/*
 * Moves the child DrillerShot3 in a straight line by MoveDirection over MoveTime seconds on each
 * play, then stops playing.
 */
using UnityEngine;

public class DrillerScenario : Scenario {

	public Vector3 MoveDirection;
	public float MoveTime;

	Vector3 from, to;

	DrillerShot3 driller;

	protected override void Awake ()
	{
		base.Awake ();
		driller = GetComponentInChildren<DrillerShot3>();
	}

	void Start ()
	{
		from = driller.CachedTransform.position;
		to = from + MoveDirection;
	}

	protected override void Update ()
	{
		if (!IsPlaying)
		{
			base.Update();
			return;
		}

		playTime += Time.deltaTime;

        // Because Run resets playTime to 0, each replay snaps back to the start point.
        driller.CachedTransform.position = Vector3.Lerp(from, to, playTime/MoveTime);

		if (playTime >= MoveTime) IsPlaying = false;

		base.Update();
	}
}
