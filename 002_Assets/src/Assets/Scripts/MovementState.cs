/// <summary>
/// Six movement states as enum values, from stopped through the steps of a jump.
/// </summary>
public enum MovementState
{
	Stopped,
	Moving,
	Stopping,
	ReadyToJump,
	Jumping,
	AfterJump
}
