/*
 * Scripted sequence run on each play. The child Sellerio is sent to Pos1 and switched into its
 * move state, while the child SearchLight flies to Pos1 through Pos4 in turn. The scenario stops
 * playing once the searchlight finishes the last leg.
 */
using UnityEngine;
using System.Collections;

public class SearchlightAndSellerioScenario : Scenario {

	public Vector3 Pos1;
	public Vector3 Pos2;
	public Vector3 Pos3;
	public Vector3 Pos4;

	Sellerio sellerio;
	SearchLight searchlight;

	bool funcRunning;

	protected override void Awake ()
	{
		base.Awake ();
		sellerio = GetComponentInChildren<Sellerio>();
		searchlight = GetComponentInChildren<SearchLight>();
	}

	protected override void Update ()
	{
		if (!IsPlaying)
        {
			base.Update();
			return;
		}

		// funcRunning keeps the coroutine from starting again on later frames of the same play;
		// Run clears it so the next play starts a fresh coroutine.
		if (!funcRunning)
        {
			funcRunning = true;
			StartCoroutine(RunScenario());
		}

		base.Update();
	}

	IEnumerator RunScenario()
    {
		sellerio.Running = true;
		sellerio.Movement.MoveTo(Pos1, RotationType.Through180, true);
		sellerio.ChangeState(sellerio.GetState<SellerioMove>());
		searchlight.Movement.MoveTo(Pos1);

		while (searchlight.Movement.State == FlyMovementState.Moving)
			yield return null;
		searchlight.Movement.MoveTo(Pos2);

		while (searchlight.Movement.State == FlyMovementState.Moving)
			yield return null;
		searchlight.Movement.MoveTo(Pos3);

		while (searchlight.Movement.State == FlyMovementState.Moving)
			yield return null;
		searchlight.Movement.MoveTo(Pos4);

		while (searchlight.Movement.State == FlyMovementState.Moving)
			yield return null;

		IsPlaying = false;
	}

	public override void Run ()
	{
		funcRunning = false;
		base.Run();
	}
}
