/// <summary>
/// A message for use with SimpleMessageBroadcaster
/// </summary>
public class SimpleMessage
{
	/// <summary>
	/// The message
	/// </summary>
	public string Message = string.Empty;
}
