/*
 * Makes a ScriptedMovement floor into a clickable action. A click finds a walkable path from the
 * active Sellerio to the first waypoint, or else to the last one. It records that end as the
 * action position, sets the direction, and hands the action to the Sellerio. Go then runs the
 * movement in that direction, and Cancel reverses a running movement with no target.
 */
using System;
using UnityEngine;
using Assets.Scripts.Game;

public class FloorMovement : GameAction
{
	private ScriptedMovement scriptedMovement;
	private GUIButtonObject guiButton;

	[SerializeThis]
	private Vector3 actionPosition;

	[SerializeThis]
	private bool backwards;

	public ScriptedMovement MovementScript
	{
		get { return scriptedMovement; }
	}

	public bool Backwards
	{
		get { return backwards; }
	}

	public bool IsMoving
	{
		get { return scriptedMovement.IsMoving; }
	}

	protected override void Awake()
	{
		base.Awake();

		scriptedMovement = GetComponent<ScriptedMovement>();
		guiButton = GetComponentInChildren<GUIButtonObject>();
	}

	void Start()
	{
		guiButton.OnClicked += GuiButtonClicked;
	}

	private void OnDestroy()
	{
		guiButton.OnClicked -= GuiButtonClicked;
	}

	void GuiButtonClicked(object sender, EventArgs e)
	{
		if (!ActionEnabled)
			return;

		// A movement needs at least two waypoints to have distinct ends.
		if (scriptedMovement.WaypointsCount < 2)
			return;

		if (Singleton<GameManager>.Instance.ActiveSellerio == null)
			return;

		if (!Singleton<NewPathFinder>.Exists)
			return;

		var sellerio = Singleton<GameManager>.Instance.ActiveSellerio;

		// The first waypoint is preferred; the last is tried only when no path reaches the first.
		if (Singleton<NewPathFinder>.Instance.FindPath(sellerio.CachedTransform.position, scriptedMovement.GetFirstWaypoint(), PathStepType.Walk | PathStepType.JumpDown | PathStepType.Jump).LeadsToTarget)
		{
			actionPosition = scriptedMovement.GetFirstWaypoint();
			backwards = false;

			Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
		}
		else if (Singleton<NewPathFinder>.Instance.FindPath(sellerio.CachedTransform.position, scriptedMovement.GetLastWaypoint(), PathStepType.Walk | PathStepType.JumpDown | PathStepType.Jump).LeadsToTarget)
		{
			actionPosition = scriptedMovement.GetLastWaypoint();
			backwards = true;

			Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
		}
	}

	public void Go(IScriptedMovementTarget target)
	{
		if (backwards)
			scriptedMovement.GoBack(target);
		else
			scriptedMovement.Go(target);
	}

	public void Cancel()
	{
		// Reverses direction with a null target, only while the movement runs.
		if (!scriptedMovement.IsMoving)
			return;

		if (backwards)
			scriptedMovement.Go(null);
		else
			scriptedMovement.GoBack(null);
	}

	public override Vector3 GetActionPosition(Sellerio sellerio)
	{
		return actionPosition;
	}
}
