/*
 * Severity levels for a log message; Info is zero, so it is the default.
 */
namespace InControl
{
	public enum LogMessageType
	{
		Info,
		Warning,
		Error
	}
}
