/*
 * Turns a single-axis analog control into digital press, release and hold checks against a
 * threshold, by default the gamepad one.
 */
using InControl;

public static class InControlExtensions
{
	public static bool WasPressedThreshold(this OneAxisInputControl control, float threshold = GameManager.GamepadThreshold)
	{
		// True only when the value has just crossed above the threshold; a value exactly equal to
		// it counts as released.
		return control.Value > threshold && control.LastValue <= threshold;
	}

	public static bool WasReleasedThreshold(this OneAxisInputControl control, float threshold = GameManager.GamepadThreshold)
	{
		return control.Value <= threshold && control.LastValue > threshold;
	}

	public static bool IsPressedThreshold(this OneAxisInputControl control, float threshold = GameManager.GamepadThreshold)
	{
		return control.Value > threshold;
	}
}
