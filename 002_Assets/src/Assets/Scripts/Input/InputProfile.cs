/*
 * Defines the queries every input profile answers, and wraps the action query so it fires at most
 * once per frame.
 */
using System;
using UnityEngine;
using InControl;

public abstract class InputProfile
{
	public abstract bool Left();
	public abstract bool Right();
	public abstract bool LeftHold();
	public abstract bool RightHold();
	public abstract bool Up();
	public abstract bool Down();
	public abstract bool Stealth();
	public abstract bool Jump();
	public abstract bool BackAction();
	public abstract bool FrontAction();
	public abstract bool Cancel();
	public abstract Vector2 CameraPan();
	public abstract bool Menu();
	public abstract bool Back();
	public abstract bool CheatL();
	public abstract bool CheatR();

	private int lastActionFrame = 0;
	protected abstract bool ActionInternal();

	/// <summary>
	/// Compares against Time.frameCount, so a second call in the same frame returns false without
	/// asking ActionInternal, even when the button was pressed.
	/// </summary>
	public bool Action()
	{
		if (lastActionFrame == Time.frameCount)
		{
			return false;
		}
		
		lastActionFrame = Time.frameCount;
		return ActionInternal();
	}
}
