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

// Position has y from the top; Id is -1 for pinches, whose Delta holds scale and rotation.
public struct Gesture
{
	public GestureType Type;
	public int Id;
	public Vector2 Position;
	/// <summary>
	/// For touch gestures, the position change since that finger's previous update; zero on
	/// TouchBegin.
	/// </summary>
	public Vector2 Delta;
	public TKSwipeDirection SwipeDirection;
}
