/*
 * Finds walking routes across a side-on level split into vertical columns one tile wide. Each
 * column holds a list of gaps (PathBounds) with floor and ceiling heights at both edges.
 * Initialize loads the static gaps, either precomputed or calculated, and sorts dynamic objects
 * into the columns they cover. Each FindPath first rebuilds the columns touched by moved or
 * toggled objects, maps start and target to (column, gap) points, runs A* over the gaps, and turns
 * the parent chain into world-space steps, merging nearly collinear ones. If the target cannot be
 * reached, the path leads to the explored gap closest to it and success is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewPathFinder : Singleton<NewPathFinder>
{
	public const int MaxJumpTiles = 3;

	/// <summary>
	/// Floors of neighbouring gaps count as joined when their edge heights differ by less than
	/// this.
	/// </summary>
	private const float GapTolerance = 0.001f;

	/// <summary>
	/// How close to a column edge a position must be before GetColumnAndGap also considers the
	/// neighbouring column.
	/// </summary>
	private const float TargetColumnTolerance = 0.1f;

	/// <summary>
	/// Dot-product threshold for merging steps in CombineSteps.
	/// </summary>
	private const float Cos5Degrees = 0.996f;

	/// <summary>
	/// Only dynamic objects with |z| below this block paths.
	/// </summary>
	private const float FrontLayerTolerance = 0.5f;

	/// <summary>
	/// Must run before FindPath. If no static data is available it returns early, and FindPath then
	/// always fails. Scene objects are added to every column their narrowed width overlaps, and
	/// then every column is built.
	/// </summary>
	public void Initialize()
	{
		this.tileSize = Singleton<GameConfig>.Instance.TileSize;
		this.halfTileSize = this.tileSize / 2f;
		StaticPathfinderData staticPathfinderData;
		if (this.PrecomputedData != null)
		{
			staticPathfinderData = this.PrecomputedData;
		}
		else
		{
			staticPathfinderData = NewPathFinderHelper.CalculateStaticData(this.tileSize);
		}
		if (staticPathfinderData == null)
		{
			return;
		}
		this.staticGaps = staticPathfinderData.StaticGaps;
		this.minBoundsX = staticPathfinderData.MinBoundsX;
		this.maxColumn = staticPathfinderData.MaxColumn;
		this.currentGaps = new PathColumn[this.maxColumn + 1];
		DynamicPathFinderObject[] foundObjects = (DynamicPathFinderObject[])UnityEngine.Object.FindObjectsOfType(typeof(DynamicPathFinderObject));
		this.dynamicObjects = new List<DynamicPathFinderObject>(foundObjects.Length * 2);
		for (int i = 0; i < foundObjects.Length; i++)
		{
			this.dynamicObjects.Add(foundObjects[i]);
		}
		foundObjects = null;
		this.objectsInColumns = new List<DynamicPathFinderObject>[this.maxColumn + 1];
		for (int j = 0; j < this.dynamicObjects.Count; j++)
		{
			DynamicPathFinderObject dynamicPathFinderObject = this.dynamicObjects[j];
			// Each side is pulled in by 0.1, so width 2 at x = 5 spans 4.1 to 5.9.
			float leftX = dynamicPathFinderObject.CachedTransform.position.x - (dynamicPathFinderObject.Width - 0.2f) / 2f;
			float rightX = dynamicPathFinderObject.CachedTransform.position.x + (dynamicPathFinderObject.Width - 0.2f) / 2f;
			int firstColumn = this.PosToColumn(leftX, true);
			int lastColumn = this.PosToColumn(rightX, true);
			for (int k = firstColumn; k <= lastColumn; k++)
			{
				if (this.objectsInColumns[k] == null)
				{
					this.objectsInColumns[k] = new List<DynamicPathFinderObject>();
				}
				this.objectsInColumns[k].Add(dynamicPathFinderObject);
			}
			// Records the current position so the first FindPath does not treat the object as
			// moved.
			dynamicPathFinderObject.ClearFlags();
		}
		for (int l = 0; l <= this.maxColumn; l++)
		{
			this.UpdateColumn(l);
		}
	}

	/// <summary>
	/// Rebuilds a column from its static gaps, then cuts them with every active dynamic object near
	/// the front layer. Starting from the static copy each time means that moving or removing an
	/// object restores the space it used to block.
	/// </summary>
	private void UpdateColumn(int column)
	{
		int objectCount = (this.objectsInColumns[column] != null) ? this.objectsInColumns[column].Count : 0;
		PathBounds[] solids = null;
		int solidCount = 0;
		if (objectCount > 0)
		{
			solids = new PathBounds[objectCount];
			for (int i = 0; i < objectCount; i++)
			{
				if (this.objectsInColumns[column][i].IsActive)
				{
					if (Mathf.Abs(this.objectsInColumns[column][i].CachedTransform.position.z) < FrontLayerTolerance)
					{
						solids[solidCount++] = this.GetDynamicObjectColumnBounds(this.objectsInColumns[column][i], column);
					}
				}
			}
		}
		if (this.currentGaps[column] == null)
		{
			this.currentGaps[column] = new PathColumn();
		}
		// The existing list is overwritten in place and trimmed to the static count rather than
		// replaced.
		List<PathBounds> gaps = this.currentGaps[column].Column;
		for (int j = 0; j < this.staticGaps[column].Column.Count; j++)
		{
			this.AddOrReplace(gaps, j, this.staticGaps[column].Column[j]);
		}
		int count = this.staticGaps[column].Column.Count;
		while (gaps.Count > count)
		{
			gaps.RemoveAt(count);
		}
		if (solidCount == 0)
		{
			return;
		}
		for (int k = 0; k < solidCount; k++)
		{
			NewPathFinderHelper.SplitGaps(gaps, solids[k]);
		}
	}

	/// <summary>
	/// Collects the columns an object spans when centred at xPosition, and either adds the object
	/// to those columns' lists, skipping duplicates, or removes it from them.
	/// </summary>
	private void AddColumnsToUpdate(float xPosition, DynamicPathFinderObject obj, HashSet<int> columns, bool addToColumns)
	{
		float leftX = xPosition - (obj.Width - 0.2f) / 2f;
		float rightX = xPosition + (obj.Width - 0.2f) / 2f;
		int firstColumn = this.PosToColumn(leftX, true);
		int lastColumn = this.PosToColumn(rightX, true);
		for (int i = firstColumn; i <= lastColumn; i++)
		{
			columns.Add(i);
			if (addToColumns)
			{
				if (this.objectsInColumns[i] == null)
				{
					this.objectsInColumns[i] = new List<DynamicPathFinderObject>();
				}
				if (!this.objectsInColumns[i].Contains(obj))
				{
					this.objectsInColumns[i].Add(obj);
				}
			}
			else if (this.objectsInColumns[i] != null)
			{
				this.objectsInColumns[i].Remove(obj);
			}
		}
	}

	/// <summary>
	/// Ignored before Initialize has created the list. An object added here still has an infinite
	/// LastPosition, so it counts as moved and is placed into columns on the next FindPath.
	/// </summary>
	public void RegisterDynamicObject(DynamicPathFinderObject obj)
	{
		if (this.dynamicObjects == null)
		{
			return;
		}
		if (!this.dynamicObjects.Contains(obj))
		{
			this.dynamicObjects.Add(obj);
		}
	}

	private void UpdateDynamicObjects()
	{
		HashSet<int> columnsToUpdate = new HashSet<int>();
		for (int i = 0; i < this.dynamicObjects.Count; i++)
		{
			DynamicPathFinderObject dynamicPathFinderObject = this.dynamicObjects[i];
			// Removing the object from its old span before adding it to the new one keeps it
			// listed in columns the two spans share. Both spans are rebuilt.
			if (dynamicPathFinderObject.ActiveChanged || dynamicPathFinderObject.Moved)
			{
				this.AddColumnsToUpdate(dynamicPathFinderObject.LastPosition.x, dynamicPathFinderObject, columnsToUpdate, false);
				this.AddColumnsToUpdate(dynamicPathFinderObject.CachedTransform.position.x, dynamicPathFinderObject, columnsToUpdate, true);
				dynamicPathFinderObject.ClearFlags();
			}
		}
		if (columnsToUpdate.Count == 0)
		{
			return;
		}
		// The set makes each affected column rebuild only once, even when several objects touch
		// it.
		foreach (int column in columnsToUpdate)
		{
			this.UpdateColumn(column);
		}
	}

	private void AddOrReplace(List<PathBounds> list, int idx, PathBounds bounds)
	{
		if (idx >= list.Count)
		{
			list.Add(bounds);
		}
		else
		{
			list[idx] = bounds;
		}
	}

	/// <summary>
	/// Height is rounded to 0.1, so y = 1.234 gives 1.2, and the object's edge offsets are added to
	/// that value.
	/// </summary>
	private PathBounds GetDynamicObjectColumnBounds(DynamicPathFinderObject obj, int column)
	{
		float y = Mathf.Round(obj.CachedTransform.position.y * 10f) / 10f;
		return new PathBounds(y + obj.LeftBottomOffset, y + obj.LeftTopOffset, y + obj.RightBottomOffset, y + obj.RightTopOffset);
	}

	private int PosToColumn(float pos, bool clamp = true)
	{
		return NewPathFinderHelper.PosToColumn(pos, this.minBoundsX, this.tileSize, this.maxColumn, clamp);
	}

	private void CopyGaps(List<PathBounds>[] src, out List<PathBounds>[] dst)
	{
		dst = new List<PathBounds>[src.Length];
		for (int i = 0; i < src.Length; i++)
		{
			dst[i] = new List<PathBounds>(src[i]);
		}
	}

	/// <summary>
	/// Returns an empty failed result when the pathfinder is not initialized, when start or target
	/// maps to no column and gap, or, without Fly, when the target is more than a tile from its
	/// gap's floor.
	/// </summary>
	public PathResult FindPath(Vector3 from, Vector3 target, PathStepType allowedSteps)
	{
		if (this.staticGaps == null)
		{
			return new PathResult(false, new List<PathStepVector>());
		}
		this.UpdateDynamicObjects();
		Point? columnAndGap = this.GetColumnAndGap(from);
		if (columnAndGap == null)
		{
			return new PathResult(false, new List<PathStepVector>());
		}
		Point fromGap = columnAndGap.Value;
		Point? targetColumnAndGap = this.GetColumnAndGap(target);
		if (targetColumnAndGap == null)
		{
			return new PathResult(false, new List<PathStepVector>());
		}
		Point targetGap = targetColumnAndGap.Value;
		PathBounds pathBounds = this.currentGaps[targetGap.X].Column[targetGap.Y];
		// The target x is clamped into the chosen column, which may be a neighbour picked within
		// TargetColumnTolerance.
		if (target.x < this.GetColumnLeftX(targetGap.X))
		{
			target.x = this.GetColumnLeftX(targetGap.X);
		}
		else if (target.x > this.GetColumnRightX(targetGap.X))
		{
			target.x = this.GetColumnRightX(targetGap.X);
		}
		if ((allowedSteps & PathStepType.Fly) == PathStepType.None)
		{
			float leftDistance = Mathf.Abs(target.y - pathBounds.LeftBottom);
			float rightDistance = Mathf.Abs(target.y - pathBounds.RightBottom);
			if (leftDistance > this.tileSize || rightDistance > this.tileSize)
			{
				return new PathResult(false, new List<PathStepVector>());
			}
		}
		this.openTiles.Clear();
		this.exploredTiles.Clear();
		this.closedTiles.Clear();
		NewPathFinder.NodeData nodeData = default(NewPathFinder.NodeData);
		nodeData.Cost = 0f;
		nodeData.ToParent = new NewPathStep(PathStepType.None, fromGap);
		nodeData.Heuristic = this.CalculateHeuristic(fromGap, targetGap);
		// openTiles is ordered by cost so far plus heuristic. closedTiles holds expanded gaps, and
		// exploredTiles holds the best cost and the parent of each gap seen.
		this.openTiles.Enqueue(fromGap, 0f);
		this.exploredTiles.Add(fromGap, nodeData);
		Point closestGap = fromGap;
		float closestHeuristic = nodeData.Heuristic;
		for (;;)
		{
			if (this.openTiles.Count == 0)
			{
				break;
			}
			Point current = this.openTiles.Dequeue().Value;
			this.closedTiles.Add(current);
			if (current == targetGap)
			{
				closestGap = current;
				closestHeuristic = 0f;
				break;
			}
			float cost = this.exploredTiles[current].Cost;
			List<NewPathStep> list = this.GenerateSteps(current);
			for (int i = 0; i < list.Count; i++)
			{
				NewPathStep newPathStep = list[i];
				if ((newPathStep.StepType & allowedSteps) == PathStepType.None)
				{
					continue;
				}
				if (this.closedTiles.Contains(newPathStep.Destination))
				{
					continue;
				}
				float costDelta = this.CalculateCostDelta(current, newPathStep.Destination);
				float newCost = cost + costDelta;
				NewPathFinder.NodeData destinationData;
				float heuristic;
				// A cheaper route to a gap already seen replaces its queue entry and parent. An
				// equal or costlier route is dropped.
				if (this.exploredTiles.TryGetValue(newPathStep.Destination, out destinationData))
				{
					if (newCost >= destinationData.Cost)
					{
						continue;
					}
					heuristic = this.CalculateHeuristic(newPathStep.Destination, targetGap);
					this.openTiles.Remove(newPathStep.Destination);
					destinationData = new NewPathFinder.NodeData(newCost, heuristic, new NewPathStep(newPathStep.StepType, current));
					this.exploredTiles[newPathStep.Destination] = destinationData;
				}
				else
				{
					heuristic = this.CalculateHeuristic(newPathStep.Destination, targetGap);
					destinationData = new NewPathFinder.NodeData(newCost, heuristic, new NewPathStep(newPathStep.StepType, current));
					this.exploredTiles[newPathStep.Destination] = destinationData;
					// closestGap is the first-seen gap with the smallest heuristic, and it ends
					// the path if the target is never reached.
					if (heuristic < closestHeuristic)
					{
						closestHeuristic = heuristic;
						closestGap = newPathStep.Destination;
					}
				}
				this.openTiles.Enqueue(newPathStep.Destination, newCost + heuristic);
			}
		}
		Point tile = closestGap;
		List<PathStepVector> path = new List<PathStepVector>();
		// When start and target share a gap, the path is one walk step straight to the target x.
		// When no gap was closer than the start, the loop below does not run and the path is
		// empty.
		if (closestGap == targetGap && closestGap == fromGap)
		{
			path.Add(new PathStepVector(PathStepType.Walk, from, this.GapToPosX(closestGap, target.x)));
		}
		else
		{
			while (tile != fromGap)
			{
				// ToParent.Destination holds the parent gap, and StepType holds the step used to
				// reach this gap. Each segment runs from the parent to this gap, using the real
				// start for the first segment and the target x for the last, and the list is
				// reversed at the end.
				NewPathFinder.NodeData tileData = this.exploredTiles[tile];
				Vector3 source;
				if (tileData.ToParent.Destination == fromGap)
				{
					source = from;
				}
				else
				{
					source = this.GapToPos(tileData.ToParent.Destination);
				}
				Vector3 destination = (tile != closestGap) ? this.GapToPos(tile) : this.GapToPosX(tile, target.x);
				path.Add(new PathStepVector(tileData.ToParent.StepType, source, destination));
				tile = tileData.ToParent.Destination;
			}
			path.Reverse();
		}
		this.CombineSteps(path);
		return new PathResult(closestGap == targetGap, path);
	}

	/// <summary>
	/// Merges each step into the one before it when both have the same type and their directions
	/// are within about 5 degrees. i is not advanced after a merge, so a run of collinear steps
	/// folds into one: (0,0)-(1,0) followed by (1,0)-(2,0) becomes (0,0)-(2,0).
	/// </summary>
	private void CombineSteps(List<PathStepVector> path)
	{
		int i = 1;
		while (i < path.Count)
		{
			PathStepVector previous = path[i - 1];
			PathStepVector next = path[i];
			if (next.StepType != previous.StepType)
			{
				i++;
			}
			else
			{
				Vector3 previousDirection = (previous.Destination - previous.Source).normalized;
				Vector3 nextDirection = (next.Destination - next.Source).normalized;
				if (Vector3.Dot(previousDirection, nextDirection) < Cos5Degrees)
				{
					i++;
				}
				else
				{
					previous.Destination = next.Destination;
					path[i - 1] = previous;
					path.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Produces only walk steps to the immediate left and right columns. A neighbour counts when
	/// one of its gaps contains the current floor height at the shared edge and its own floor there
	/// matches within GapTolerance.
	/// </summary>
	private List<NewPathStep> GenerateSteps(Point current)
	{
		List<NewPathStep> list = new List<NewPathStep>();
		PathBounds pathBounds = this.currentGaps[current.X].Column[current.Y];
		if (current.X > 0)
		{
			int leftColumn = current.X - 1;
			int? leftGap = this.FindGap(this.currentGaps[leftColumn].Column, pathBounds.LeftBottom);
			if (leftGap != null)
			{
				PathBounds leftBounds = this.currentGaps[leftColumn].Column[leftGap.Value];
				if (Mathf.Abs(leftBounds.RightBottom - pathBounds.LeftBottom) < GapTolerance)
				{
					list.Add(new NewPathStep(PathStepType.Walk, new Point(leftColumn, leftGap.Value)));
				}
			}
		}
		if (current.X < this.maxColumn)
		{
			int rightColumn = current.X + 1;
			int? rightGap = this.FindGap(this.currentGaps[rightColumn].Column, pathBounds.RightBottom);
			if (rightGap != null)
			{
				if (Mathf.Abs(this.currentGaps[rightColumn].Column[rightGap.Value].LeftBottom - pathBounds.RightBottom) < GapTolerance)
				{
					list.Add(new NewPathStep(PathStepType.Walk, new Point(rightColumn, rightGap.Value)));
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Maps a world position to a (column, gap) point. Within TargetColumnTolerance of a column
	/// edge the neighbour column is also checked, and the gap whose floor at that edge is nearer
	/// pos.y wins. At y 2.0, an own LeftBottom of 1.0 and a left RightBottom of 1.9 give distances
	/// of 1.0 and 0.1, so the left column is chosen.
	/// </summary>
	private Point? GetColumnAndGap(Vector3 pos)
	{
		// Unclamped, so positions outside the level are rejected by the range check below.
		int column = this.PosToColumn(pos.x, false);
		if (column < 0 || column > this.maxColumn)
		{
			return null;
		}
		int? gap = this.FindGap(this.currentGaps[column].Column, pos.y);
		float columnLeftX = this.GetColumnLeftX(column);
		float columnRightX = this.GetColumnRightX(column);
		if (column > 0 && pos.x <= columnLeftX + TargetColumnTolerance)
		{
			int? leftGap = this.FindGap(this.currentGaps[column - 1].Column, pos.y);
			if (gap == null && leftGap == null)
			{
				return null;
			}
			if (gap == null && leftGap != null)
			{
				gap = leftGap;
				column--;
			}
			else if (gap != null && leftGap != null)
			{
				float gapDistance = Mathf.Abs(pos.y - this.currentGaps[column].Column[gap.Value].LeftBottom);
				float leftDistance = Mathf.Abs(pos.y - this.currentGaps[column - 1].Column[leftGap.Value].RightBottom);
				if (leftDistance < gapDistance)
				{
					gap = leftGap;
					column--;
				}
			}
		}
		else if (column < this.maxColumn && pos.x >= columnRightX - TargetColumnTolerance)
		{
			int? rightGap = this.FindGap(this.currentGaps[column + 1].Column, pos.y);
			if (gap == null && rightGap == null)
			{
				return null;
			}
			if (gap == null && rightGap != null)
			{
				gap = rightGap;
				column++;
			}
			else if (gap != null && rightGap != null)
			{
				float gapDistance = Mathf.Abs(pos.y - this.currentGaps[column].Column[gap.Value].RightBottom);
				float rightDistance = Mathf.Abs(pos.y - this.currentGaps[column + 1].Column[rightGap.Value].LeftBottom);
				if (rightDistance < gapDistance)
				{
					gap = rightGap;
					column++;
				}
			}
		}
		else if (gap == null)
		{
			return null;
		}
		return new Point(column, gap.Value);
	}

	private float GetColumnLeftX(int column)
	{
		return this.minBoundsX + (float)column * this.tileSize;
	}

	private float GetColumnRightX(int column)
	{
		return this.minBoundsX + (float)(column + 1) * this.tileSize;
	}

	/// <summary>
	/// Returns the index of the first gap, in list order, whose ceiling is above y at both edges.
	/// The floor is not checked.
	/// </summary>
	private int? FindGap(List<PathBounds> gaps, float y)
	{
		for (int i = 0; i < gaps.Count; i++)
		{
			PathBounds pathBounds = gaps[i];
			if (y < pathBounds.LeftTop && y < pathBounds.RightTop)
			{
				return new int?(i);
			}
		}
		return null;
	}

	private float CalculateCostDelta(Point parent, Point tile)
	{
		return Vector3.Distance(this.GapToPos(parent), this.GapToPos(tile));
	}

	/// <summary>
	/// Octile distance between gap centres: dx 3 and dy 1 give 1.414 + 2 = 3.414. Edge costs are
	/// straight-line distances between the same centres.
	/// </summary>
	private float CalculateHeuristic(Point from, Point target)
	{
		Vector3 fromPos = this.GapToPos(from);
		Vector3 targetPos = this.GapToPos(target);
		float distanceX = Math.Abs(targetPos.x - fromPos.x);
		float distanceY = Math.Abs(targetPos.y - fromPos.y);
		if (distanceX < distanceY)
		{
			return distanceX * 1.414f + (distanceY - distanceX) * 1f;
		}
		return distanceY * 1.414f + (distanceX - distanceY) * 1f;
	}

	/// <summary>
	/// A gap's reference point is its column centre, at the mean of its two floor heights.
	/// </summary>
	private Vector3 GapToPos(Point gap)
	{
		PathBounds pathBounds = this.currentGaps[gap.X].Column[gap.Y];
		float x = this.minBoundsX + (float)gap.X * this.tileSize + this.halfTileSize;
		float y = (pathBounds.LeftBottom + pathBounds.RightBottom) / 2f;
		return new Vector3(x, y, 0f);
	}

	/// <summary>
	/// Clamps x into the gap's column and interpolates the floor height there. A quarter of the way
	/// across a floor rising from 0 to 1 gives y 0.25.
	/// </summary>
	private Vector3 GapToPosX(Point gap, float x)
	{
		PathBounds pathBounds = this.currentGaps[gap.X].Column[gap.Y];
		float columnLeftX = this.GetColumnLeftX(gap.X);
		float columnRightX = this.GetColumnRightX(gap.X);
		x = Mathf.Clamp(x, columnLeftX, columnRightX);
		float y = Mathf.Lerp(pathBounds.LeftBottom, pathBounds.RightBottom, (x - columnLeftX) / this.tileSize);
		return new Vector3(x, y, 0f);
	}

	private float tileSize;

	private float halfTileSize;

	private float minBoundsX;

	private int maxColumn;

	private PathColumn[] staticGaps;

	private PathColumn[] currentGaps;

	private PriorityQueue<Point, float> openTiles = new PriorityQueue<Point, float>();

	private Dictionary<Point, NewPathFinder.NodeData> exploredTiles = new Dictionary<Point, NewPathFinder.NodeData>();

	private HashSet<Point> closedTiles = new HashSet<Point>();

	private List<DynamicPathFinderObject> dynamicObjects;

	private List<DynamicPathFinderObject>[] objectsInColumns;

	public bool DebugPathfinder;

	public StaticPathfinderData PrecomputedData;

	private struct NodeData
	{
		public NodeData(float cost, float heuristic, NewPathStep toParent)
		{
			this.Cost = cost;
			this.Heuristic = heuristic;
			this.ToParent = toParent;
		}

		public float Cost;

		public float Heuristic;

		public NewPathStep ToParent;
	}
}
