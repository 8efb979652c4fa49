/*
 * Registers an InControl device profile that presents the keyboard as a gamepad on Windows, Mac
 * and Linux, so profiles that read the active device's gamepad controls also work from keys.
 */
using InControl;

public class InControlKeyboardMapping : UnityInputDeviceProfile
{
	public InControlKeyboardMapping()
	{
		Name = "Keyboard";
		Meta = "Keyboard mapping to gamepad controller";

		SupportedPlatforms = new[]
		{
			"Windows",
			"Mac",
			"Linux"
		};

		// With no lower dead zone and an upper dead zone of 1, a held key reads as full deflection
		// and a released one as zero, well past GamepadProfile's 0.7 press threshold.
		Sensitivity = 1;
		LowerDeadZone = 0.0f;
		UpperDeadZone = 1.0f;

		// E, left Shift, Space and Escape become Action1, Action2, Action3 and Back.
		// GamepadProfile reads these as action, stealth or cancel, jump, and back.
		ButtonMappings = new[]
		{
			new InputControlMapping
			{
				Handle = "Action",
				Target = InputControlType.Action1,
                Source = new KeyBindingSource(Key.E)
			},
			new InputControlMapping
			{
				Handle = "Stealth",
				Target = InputControlType.Action2,
                Source = new KeyBindingSource(Key.LeftShift)
			},
			new InputControlMapping
			{
				Handle = "Jump",
				Target = InputControlType.Action3,	
                Source = new KeyBindingSource(Key.Space)
			},
			new InputControlMapping
			{
				Handle = "In-game Menu",
				Target = InputControlType.Back,
				Source = new KeyBindingSource(Key.Escape)
			}
		};

		// W, A, S and D drive the left stick. The arrow keys drive the right stick, which
		// GamepadProfile returns as the camera pan vector.
		AnalogMappings = new[]
		{
			new InputControlMapping
			{
				Handle = "Movement Left",
				Target = InputControlType.LeftStickLeft,
				Source = new KeyBindingSource(
                    Key.A
				)
			},
			new InputControlMapping
			{
				Handle = "Movement Right",
				Target = InputControlType.LeftStickRight,
				Source = new KeyBindingSource(
					Key.D
				)
			},
			new InputControlMapping
			{
				Handle = "Movement Up",
				Target = InputControlType.LeftStickUp,
				Source = new KeyBindingSource(
					Key.W
				)
			},
			new InputControlMapping
			{
				Handle = "Movement Down",
				Target = InputControlType.LeftStickDown,
				Source = new KeyBindingSource(
					Key.S
				)
			},
			new InputControlMapping
			{
				Handle = "Camera Pan Left",
				Target = InputControlType.RightStickLeft,
				Source = new KeyBindingSource(
					Key.LeftArrow
				)
			},
			new InputControlMapping
			{
				Handle = "Camera Pan Right",
				Target = InputControlType.RightStickRight,
				Source = new KeyBindingSource(
					Key.RightArrow
				)
			},
			new InputControlMapping
			{
				Handle = "Camera Pan Up",
				Target = InputControlType.RightStickUp,
				Source = new KeyBindingSource(
					Key.UpArrow
				)
			},
			new InputControlMapping
			{
				Handle = "Camera Pan Down",
				Target = InputControlType.RightStickDown,
				Source = new KeyBindingSource(
					Key.DownArrow
				)
			}
		};
	}
}
