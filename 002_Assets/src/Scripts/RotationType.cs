/// <summary>
/// Which way a CharacterRotation turns. ShortestPath is the default (a rotator set to anything else overrides every caller).
/// </summary>
public enum RotationType
{
	ShortestPath,
	Clockwise,
	CounterClockwise,
	Through180,
	Through0
}
