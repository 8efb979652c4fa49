/*
 * Flag values, so a single mask can allow several step kinds together.
 */
using System;

[Flags]
public enum PathStepType
{
	None = 0,
	Walk = 1,
	Jump = 2,
	JumpDown = 4,
	Fly = 8
}
