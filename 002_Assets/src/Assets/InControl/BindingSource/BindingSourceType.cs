/*
 * Kinds of binding source; None is zero, so it is the default.
 */
namespace InControl
{
	// @cond nodoc
	public enum BindingSourceType
	{
		None,
		DeviceBindingSource,
		KeyBindingSource,
		MouseBindingSource,
		UnknownDeviceBindingSource
	}
	// @endcond
}
