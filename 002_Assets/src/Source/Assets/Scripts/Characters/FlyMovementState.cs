/// <summary>
/// State of a FlyMovement: Idle when it has arrived (or never moved), Moving on the way to its target.
/// </summary>
public enum FlyMovementState
{
	Idle,
	Moving
}
