using System.Collections.Generic;
using UnityEngine;

public static class NewPathFinderHelper
{
	private const float GapTolerance = 0.001f;
	private const float FrontLayerTolerance = 0.5f;

	/// <summary>
	/// Gaps from the level's static colliders: solid, not moved by a rigidbody, not a PathFinderObject (those are
	/// added as they change), reaching the walking layer. Null when the level has none.
	/// </summary>
	public static StaticPathfinderData CalculateStaticData(float tileSize)
	{
		List<Bounds> solids = new List<Bounds>();
		foreach (Collider collider in Object.FindObjectsOfType(typeof(Collider)))
		{
			// Triggers, rigidbody-driven colliders and PathFinderObjects are left out of the
			// static data.
			if (collider.isTrigger || collider.attachedRigidbody != null || collider.GetComponentInParent<PathFinderObject>() != null)
				continue;
			Bounds bounds = collider.bounds;
			// Keeps bounds that overlap the z band from -0.5 to 0.5.
			if (bounds.min.z <= FrontLayerTolerance && bounds.max.z >= -FrontLayerTolerance)
				solids.Add(bounds);
		}
		if (solids.Count == 0)
			return null;

		float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue;
		foreach (Bounds bounds in solids)
		{
			minX = Mathf.Min(minX, bounds.min.x);
			maxX = Mathf.Max(maxX, bounds.max.x);
			minY = Mathf.Min(minY, bounds.min.y);
		}

		StaticPathfinderData data = ScriptableObject.CreateInstance<StaticPathfinderData>();
		data.MinBoundsX = minX;
		// A span of 10.5 with tileSize 1 gives ceil 11, so MaxColumn is 10 and there are 11
		// columns. The Max keeps at least one column.
		data.MaxColumn = Mathf.Max(0, Mathf.CeilToInt((maxX - minX) / tileSize) - 1);
		data.StaticGaps = new PathColumn[data.MaxColumn + 1];
		for (int i = 0; i <= data.MaxColumn; i++)
		{
			// The column is narrowed by GapTolerance on each side so a solid ending exactly on a
			// column line does not cut the neighbour.
			float left = minX + i * tileSize + GapTolerance;
			float right = left + tileSize - 2f * GapTolerance;
			PathColumn column = new PathColumn();
			// The column starts as one gap from a tile below the lowest solid up to an unbounded
			// ceiling.
			column.Column.Add(new PathBounds(minY - tileSize, float.MaxValue, minY - tileSize, float.MaxValue));
			foreach (Bounds bounds in solids)
			{
				if (bounds.max.x > left && bounds.min.x < right)
					SplitGaps(column.Column, new PathBounds(bounds.min.y, bounds.max.y, bounds.min.y, bounds.max.y));
			}
			data.StaticGaps[i] = column;
		}
		return data;
	}

	/// <summary>
	/// Takes a solid out of a column's gaps: a gap it overlaps keeps the free space below it (the solid's bottom
	/// as ceiling) and above it (the solid's top as floor).
	/// </summary>
	public static void SplitGaps(List<PathBounds> gaps, PathBounds solid)
	{
		// Iterating backwards lets inserts and removals at i leave unvisited gaps in place.
		for (int i = gaps.Count - 1; i >= 0; i--)
		{
			PathBounds gap = gaps[i];
			// A gap lying wholly above or wholly below the solid, at both edges, is untouched.
			if (solid.LeftBottom >= gap.LeftTop && solid.RightBottom >= gap.RightTop ||
				solid.LeftTop <= gap.LeftBottom && solid.RightTop <= gap.RightBottom)
				continue;

			gaps.RemoveAt(i);
			// Leftover pieces thinner than GapTolerance are dropped.
			if (solid.LeftTop < gap.LeftTop - GapTolerance && solid.RightTop < gap.RightTop - GapTolerance)
				gaps.Insert(i, new PathBounds(Mathf.Max(solid.LeftTop, gap.LeftBottom), gap.LeftTop, Mathf.Max(solid.RightTop, gap.RightBottom), gap.RightTop));
			// The lower piece is inserted last at i, so the list stays ordered bottom to top.
			if (solid.LeftBottom > gap.LeftBottom + GapTolerance && solid.RightBottom > gap.RightBottom + GapTolerance)
				gaps.Insert(i, new PathBounds(gap.LeftBottom, Mathf.Min(solid.LeftBottom, gap.LeftTop), gap.RightBottom, Mathf.Min(solid.RightBottom, gap.RightTop)));
		}
	}

	public static int PosToColumn(float pos, float minBoundsX, float tileSize, int maxColumn, bool clamp)
	{
		// Flooring sends positions left of minBoundsX to negative columns, for example an offset
		// of -0.3 gives -1. Unclamped results can be out of range.
		int column = Mathf.FloorToInt((pos - minBoundsX) / tileSize);
		return clamp ? Mathf.Clamp(column, 0, maxColumn) : column;
	}
}
