/*
 * Turns gestures into a drag lifecycle for subclasses. A PreDragStart opens the drag and calls
 * DragStarted, Drag or PreDrag gestures go to OnDrag, and DragEnd or PreDragEnd closes the drag
 * through OnDragEnd.
 */
using UnityEngine;


public abstract class Gui3DragArea : Gui3Object
{
	protected bool dragging;
	
	public override void HandleInput(Gesture gesture)
	{
		// While no drag is open, every gesture other than PreDragStart is ignored, including a
		// plain Drag.
		if (!dragging)
		{
            if (gesture.Type == GestureType.PreDragStart)
			{
				dragging = true;
				DragStarted();
			}
		} else
		{
            if (gesture.Type == GestureType.Drag || gesture.Type == GestureType.PreDrag)
			{
				OnDrag(gesture.Delta);

			} else if (gesture.Type == GestureType.DragEnd || gesture.Type == GestureType.PreDragEnd)
			{
				dragging = false;
				OnDragEnd(gesture.Delta);

			}

		}
	}

	protected abstract void OnDrag(Vector2 delta);
	protected abstract void OnDragEnd(Vector2 delta);

	protected virtual void DragStarted() { }
}
