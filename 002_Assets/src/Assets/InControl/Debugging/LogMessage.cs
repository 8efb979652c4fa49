/*
 * Pairs a log text with its severity level; both fields are public and mutable.
 */
namespace InControl
{
	public struct LogMessage
	{
		public string text;
		public LogMessageType type;
	}
}
