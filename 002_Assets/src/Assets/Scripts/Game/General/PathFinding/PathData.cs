/*
 * Plain data for the path finder. PathBounds and PathColumn describe the free-space gaps in each
 * column, with a floor and ceiling at both column edges. StaticPathfinderData is the precomputed
 * static gap table, with its left X origin and last column index. The remaining types hold path
 * steps, as vectors or as grid points, and a search result that flags whether the path reaches the
 * target. The serializable types can be stored in Unity assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Free space in one path-finder column: floor (bottom) and ceiling (top) at its left and right edges.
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

[Serializable]
public class PathColumn
{
	public List<PathBounds> Column = new List<PathBounds>();
}

public class StaticPathfinderData : ScriptableObject
{
	/// <summary>
	/// Holds one PathColumn per tile column. Index 0 starts at MinBoundsX, and the array length is
	/// MaxColumn + 1.
	/// </summary>
	public PathColumn[] StaticGaps;
	public float MinBoundsX;
	public int MaxColumn;
}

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
