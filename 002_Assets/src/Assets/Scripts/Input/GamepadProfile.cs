/*
 * Answers each InputProfile query from InControl's active device. Directions count only past
 * PressThreshold: WasPressedThreshold reports the frame the threshold is crossed, and
 * IsPressedThreshold reports every frame it stays crossed. Action1 is the action, Action2 is both
 * stealth and cancel, Action3 is jump, and the bumpers are the cheat inputs.
 */
using InControl;

using UnityEngine;

public class GamepadProfile : InputProfile
{
	/// <summary>
	/// Direction deflections below 0.7 of full are ignored, so a lightly tilted stick does not step
	/// in that direction.
	/// </summary>
	private const float PressThreshold = 0.7f;

	public GamepadProfile()
	{
	}

	public override bool Left()
	{
		return InputManager.ActiveDevice.Direction.Left.WasPressedThreshold(PressThreshold);
	}

	public override bool Right()
	{
		return InputManager.ActiveDevice.Direction.Right.WasPressedThreshold(PressThreshold);
	}

	public override bool LeftHold()
	{
        return InputManager.ActiveDevice.Direction.Left.IsPressedThreshold(PressThreshold);
	}

	public override bool RightHold()
	{
        return InputManager.ActiveDevice.Direction.Right.IsPressedThreshold(PressThreshold);
	}

	public override bool Up()
	{
		return InputManager.ActiveDevice.Direction.Up.WasPressedThreshold(PressThreshold);
	}

	public override bool Down()
	{
		return InputManager.ActiveDevice.Direction.Down.WasPressedThreshold(PressThreshold);
	}

	public override bool Stealth()
	{
		return InputManager.ActiveDevice.Action2.WasPressed;
	}

	public override bool Jump()
	{
		return InputManager.ActiveDevice.Action3.WasPressed;
	}

	protected override bool ActionInternal()
	{
		return InputManager.ActiveDevice.Action1.WasPressed;
	}

	/// <summary>
	/// Reads the same up control as Up, so one up press reports both; FrontAction likewise shares
	/// Down.
	/// </summary>
	public override bool BackAction()
	{
        return InputManager.ActiveDevice.Direction.Up.WasPressedThreshold(PressThreshold);
	}

	public override bool FrontAction()
	{
        return InputManager.ActiveDevice.Direction.Down.WasPressedThreshold(PressThreshold);
	}

	public override bool Cancel()
	{
        return InputManager.ActiveDevice.Action2.WasPressed;
	}

	public override Vector2 CameraPan()
	{
		return InputManager.ActiveDevice.RightStick.Vector;
	}

	public override bool Menu()
	{
        return InputManager.ActiveDevice.MenuWasPressed;
	}

	public override bool Back()
	{
        return InputManager.ActiveDevice.GetControl(InputControlType.Back).WasPressed;
	}

	public override bool CheatL()
	{
		return InputManager.ActiveDevice.LeftBumper.WasPressed;
	}

	public override bool CheatR()
	{
		return InputManager.ActiveDevice.RightBumper.WasPressed;
	}
}
