using UnityEngine;

// A touch that can be recorded and replayed (Unity's Touch can't be built by hand).
public class TouchWrapper
{
	public int fingerId;
	public TouchPhase phase;
	public int tapCount;
	public float deltaTime;
	public Vector2 deltaPosition;
	public Vector2 position;

	public TouchWrapper() { }

	public TouchWrapper(Touch touch)
	{
		fingerId = touch.fingerId;
		phase = touch.phase;
		tapCount = touch.tapCount;
		deltaTime = touch.deltaTime;
		// On replay, position and deltaPosition are rescaled; the other fields stay as recorded.
		deltaPosition = touch.deltaPosition;
		position = touch.position;
	}
}
