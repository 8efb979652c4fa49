/*
 * Answers mouse and touch queries from the replayed UserAction when one is set, and from Unity's
 * live Input otherwise.
 */
using UnityEngine;

public static class InputBroker
{
	public static UserAction Replayed;

	public static Vector3 mousePosition
	{
		get { return Replayed != null ? Replayed.position : Input.mousePosition; }
	}

	public static bool GetMouseButton(int button)
	{
		// Replayed buttons form a bitmask: button 1 counts as held when press_type has bit value
		// 2.
		return Replayed != null ? (Replayed.press_type & (1 << button)) != 0 : Input.GetMouseButton(button);
	}

	public static int touchCount
	{
		get { return Replayed != null ? Replayed.touches.Count : Input.touchCount; }
	}

	public static TouchWrapper GetTouch(int index)
	{
		return Replayed != null ? Replayed.touches[index] : new TouchWrapper(Input.GetTouch(index));
	}
}
