/*
 * Read-only view of a control's pressed state and its press, release and change flags.
 */
namespace InControl
{
	public interface IInputControl
	{
		bool HasChanged { get; }
		bool IsPressed { get; }
		bool WasPressed { get; }
		bool WasReleased { get; }
	}
}
