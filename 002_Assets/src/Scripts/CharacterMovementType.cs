/// <summary>
/// How a CharacterMovement walks to its target: straight at it, along one axis after the other, or diagonally.
/// </summary>
public enum CharacterMovementType
{
	Direct,
	Manhattan,
	Diagonals
}
