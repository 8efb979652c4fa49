/// <summary>
/// Five ways of choosing which way a rotation turns, as enum values.
/// </summary>
public enum RotationType
{
	ShortestPath,
	Clockwise,
	CounterClockwise,
	Through180,
	Through0
}
