using UnityEngine;

public enum GestureType
{
	TouchBegin,
	TouchEnd,
	Tap,
	DoubleTap,
	PreDragStart,
	PreDrag,
	PreDragEnd,
	Drag,
	DragEnd,
	Swipe,
	PinchStart,
	Pinch,
	PinchEnd,
	MouseDown,
	MouseDownLeft,
	MouseDown3D,
	MouseDownLeft3D
}

/// <summary>
/// One recognized input event: its type, the finger (-1 for pinches), the screen position (y from the top),
/// the movement (drag: since the last frame; pinch: scale and rotation) and, for swipes, the direction.
/// </summary>
public struct Gesture
{
	public GestureType Type;
	public int Id;
	public Vector2 Position;
	public Vector2 Delta;
	public TKSwipeDirection SwipeDirection;
}
