/*
 * Runs the hiding tutorial. State 0 limits the active Sellerio to a single use action and holds
 * the camera on the tutorial board. Update then waits for the action input and clicks the
 * hiding-spot button for the player. State 1 changes the board text and gives back full control.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

public class HidingTutorial : Triggerable
{
	[SerializeField]
	protected HoverBoard tutorialBoard;

	[SerializeField]
	protected GUIButtonObject hidingSpotButton;

	private bool waitingForAction;

	protected override bool DoTrigger(int triggerState, GameObject sender)
	{
		if (triggerState == 0)
		{
			Singleton<GameManager>.Instance.ActiveSellerio.UseActionOnce = true;
			Singleton<GameManager>.Instance.ActiveSellerio.Controllable = Sellerio.ControlFlags.UseActions;
			// The float.MaxValue argument, next to the 8f value and the offset, keeps the camera
			// on the board until something else moves it.
			Singleton<GameManager>.Instance.FocusCamera(tutorialBoard, float.MaxValue, 8f, new Vector3(2f, 1f, 0f));
			waitingForAction = true;
		}
		else if (triggerState == 1)
		{
			waitingForAction = false;
			// Swaps the board to the text for leaving cover, with a separate key for gamepad
			// players.
			tutorialBoard.GetComponentInChildren<LocalizedTextMeshGamepad>().ForceTextChange("L02_Covers_Out", "L02_Covers_Out_Gamepad");
			Singleton<GameManager>.Instance.ActiveSellerio.Controllable = Sellerio.ControlFlags.All;
		}
		return true;
	}

	/// <summary>
	/// The click fires only when no other input is captured and no level is being loaded. The flag
	/// is cleared first, so one press gives one click.
	/// </summary>
	private void Update()
	{
		if (!LevelSerializer.IsDeserializing && waitingForAction && Singleton<GameManager>.Instance.GetCapturedInput() == null && Singleton<GameManager>.Instance.Controls.Action())
		{
			waitingForAction = false;
			hidingSpotButton.Clicked();
		}
	}
}
