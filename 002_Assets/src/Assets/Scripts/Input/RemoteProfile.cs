/*
 * Maps InputProfile queries onto a small control set: the direction pad, Action1 and the Back
 * control. Down and up also serve as stealth and jump. Back action, front action and the cheats
 * return false, and camera pan returns zero.
 */
using InControl;
using UnityEngine;

public class RemoteProfile : InputProfile
{	
	public RemoteProfile()
	{
	}
	
	public override bool Left()
	{
		return InputManager.ActiveDevice.Direction.Left.WasPressed;
	}
	
	public override bool Right()
	{
		return InputManager.ActiveDevice.Direction.Right.WasPressed;
	}

	public override bool LeftHold()
	{
        return InputManager.ActiveDevice.Direction.Left.IsPressed;
	}

	public override bool RightHold()
	{
        return InputManager.ActiveDevice.Direction.Right.IsPressed;
	}
	
	public override bool Up()
	{
		return InputManager.ActiveDevice.Direction.Up.WasPressed;
	}
	
	public override bool Down()
	{
		return InputManager.ActiveDevice.Direction.Down.WasPressed;
	}
	
	public override bool Stealth()
	{
		return InputManager.ActiveDevice.Direction.Down.WasPressed;
	}
	
	public override bool Jump()
	{
		return InputManager.ActiveDevice.Direction.Up.WasPressed;
	}

	protected override bool ActionInternal()
	{
		return InputManager.ActiveDevice.Action1.WasPressed;
	}

	public override bool BackAction()
	{
		return false;
	}

	public override bool FrontAction()
	{
		return false;
	}

	/// <summary>
	/// Shared by Cancel, Menu and Back. Whichever of them is called first in a frame sees the
	/// press, and the others return false for the rest of that frame, so call order decides which
	/// one reacts.
	/// </summary>
	private int lastBackFrame = 0;
	private bool BackButton()
	{
		if (lastBackFrame == Time.frameCount)
		{
			return false;
		}

		lastBackFrame = Time.frameCount;
		return InputManager.ActiveDevice.GetControl(InputControlType.Back).WasPressed;
	}
	
	public override bool Cancel()
	{
		return BackButton();
	}

	public override Vector2 CameraPan()
	{
		return Vector2.zero;
	}

	public override bool Menu()
	{
		return BackButton();
	}
	
	public override bool Back()
	{
		return BackButton();
	}
	
	public override bool CheatL()
	{
		return false;
	}
	
	public override bool CheatR()
	{
		return false;
	}
}
