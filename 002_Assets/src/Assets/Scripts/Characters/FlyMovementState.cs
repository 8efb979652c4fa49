/// <summary>
/// Two movement states for flying characters: Idle and Moving.
/// </summary>
public enum FlyMovementState
{
	Idle,
	Moving
}
