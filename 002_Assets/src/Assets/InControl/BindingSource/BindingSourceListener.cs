/*
 * Resettable listener that yields a binding source from listen options and a device.
 */
namespace InControl
{
	// @cond nodoc
	public interface BindingSourceListener
	{
		void Reset();
		BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
	}
	// @endcond
}
