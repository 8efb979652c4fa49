/// <summary>
/// Names three kinds of character movement: Direct, Manhattan and Diagonals.
/// </summary>
public enum CharacterMovementType
{
	Direct,
	Manhattan,
	Diagonals
}
