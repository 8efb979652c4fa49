using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Free space in one path-finder column: walkable floor (bottom) and ceiling (top), at the column's left and right edges.
/// </summary>
[Serializable]
public struct PathBounds
{
	public float LeftBottom;
	public float LeftTop;
	public float RightBottom;
	public float RightTop;

	public PathBounds(float leftBottom, float leftTop, float rightBottom, float rightTop)
	{
		LeftBottom = leftBottom;
		LeftTop = leftTop;
		RightBottom = rightBottom;
		RightTop = rightTop;
	}
}

/// <summary>
/// The gaps of one column, lowest first.
/// </summary>
[Serializable]
public class PathColumn
{
	public List<PathBounds> Column = new List<PathBounds>();
}

/// <summary>
/// The level's static gaps per column, from the left edge MinBoundsX in columns of the tile size.
/// </summary>
public class StaticPathfinderData : ScriptableObject
{
	public PathColumn[] StaticGaps;
	public float MinBoundsX;
	public int MaxColumn;
}

/// <summary>
/// One step of a path: how it is taken (walk, jump...), from where and to where.
/// </summary>
[Serializable]
public struct PathStepVector
{
	public PathStepType StepType;
	public Vector3 Source;
	public Vector3 Destination;

	public PathStepVector(PathStepType stepType, Vector3 source, Vector3 destination)
	{
		StepType = stepType;
		Source = source;
		Destination = destination;
	}
}

/// <summary>
/// A step in the path finder's grid: its type and the (column, gap) it leads to.
/// </summary>
public struct NewPathStep
{
	public PathStepType StepType;
	public Point Destination;

	public NewPathStep(PathStepType stepType, Point destination)
	{
		StepType = stepType;
		Destination = destination;
	}
}

/// <summary>
/// A found path and whether it reaches the target (else it leads as near to it as possible).
/// </summary>
public class PathResult
{
	public bool LeadsToTarget { get; private set; }
	public List<PathStepVector> Path { get; private set; }

	public PathResult(bool leadsToTarget, List<PathStepVector> path)
	{
		LeadsToTarget = leadsToTarget;
		Path = path;
	}
}
