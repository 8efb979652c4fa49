/*
 * Turns one finger's touch phases into gestures. Began gives TouchBegin. Moving MinDragMovementPx
 * from the start gives PreDragStart, then PreDrag, and moving DoubleTapTolerancePx makes it Drag.
 * Ending gives DragEnd or PreDragEnd, or Tap or DoubleTap for an ended touch that moved less than
 * MinDragMovementPx, and TouchEnd always follows. The returned list is reused by the next Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchState
{
	/// <summary>
	/// These fields are static, so a tap on one TouchState can pair with a quick tap on another
	/// into a DoubleTap.
	/// </summary>
	private static float lastTapTime = float.NegativeInfinity;
	private static Vector2 lastTapPosition;

	private readonly List<Gesture> gestures = new List<Gesture>();
	private Vector2 startPosition;
	private Vector2 lastPosition;
	private bool preDragging;
	private bool dragging;

	public void Reset()
	{
		preDragging = false;
		dragging = false;
		gestures.Clear();
	}

	public List<Gesture> Update(MyTouch touch)
	{
		gestures.Clear();
		if (touch.phase == TouchPhase.Began)
		{
			startPosition = lastPosition = touch.position;
			Add(GestureType.TouchBegin, touch);
			return gestures;
		}

		float moved = Vector2.Distance(touch.position, startPosition);
		if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			if (preDragging || dragging)
				Add(dragging ? GestureType.DragEnd : GestureType.PreDragEnd, touch);
			else if (touch.phase == TouchPhase.Ended && moved < Gestures.MinDragMovementPx)
			{
				float now = Time.realtimeSinceStartup;
				bool doubleTap = now - lastTapTime <= Gestures.DoubleTapTime &&
					Vector2.Distance(touch.position, lastTapPosition) <= Gestures.DoubleTapTolerancePx;
				Add(doubleTap ? GestureType.DoubleTap : GestureType.Tap, touch);
				// A double tap resets the time, so a third quick tap counts as a plain Tap rather
				// than another DoubleTap.
				lastTapTime = doubleTap ? float.NegativeInfinity : now;
				lastTapPosition = touch.position;
			}
			Add(GestureType.TouchEnd, touch);
		}
		else if (dragging || preDragging && moved >= Gestures.DoubleTapTolerancePx)
		{
			preDragging = false;
			dragging = true;
			if (touch.position != lastPosition)
				Add(GestureType.Drag, touch);
		}
		else if (preDragging)
		{
			if (touch.position != lastPosition)
				Add(GestureType.PreDrag, touch);
		}
		else if (moved >= Gestures.MinDragMovementPx)
		{
			preDragging = true;
			Add(GestureType.PreDragStart, touch);
		}
		lastPosition = touch.position;
		return gestures;
	}

	private void Add(GestureType type, MyTouch touch)
	{
		gestures.Add(new Gesture() { Type = type, Id = touch.fingerId, Position = touch.position, Delta = touch.position - lastPosition });
	}
}
