using System;

/// <summary> Kinds of path steps; also a mask of the steps a path may use. </summary>
[Flags]
public enum PathStepType
{
	None = 0,
	Walk = 1,
	Jump = 2,
	JumpDown = 4,
	Fly = 8
}
