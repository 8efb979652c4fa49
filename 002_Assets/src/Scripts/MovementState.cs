/// <summary>
/// State of a CharacterMovement. A move ends in Stopped (also the state of a character that has not moved yet).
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
