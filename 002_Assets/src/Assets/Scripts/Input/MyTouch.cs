/*
 * Holds one pointer sample, with the y origin at the top of the screen.
 */
using InControl;
using UnityEngine;

public struct MyTouch
{
	// Player's finger position on the screen
	public Vector2 position { get; private set; }
	public int fingerId { get; private set; }
	public TouchPhase phase { get; private set; }

	public MyTouch(Vector2 position, int fingerId, TouchPhase phase)
	{
		this.position = position;
		this.fingerId = fingerId;
		this.phase = phase;
	}

	/// <summary>
	/// Unity touch positions count up from the bottom, and subtracting from Screen.height flips
	/// them: y = 10 on a 1080-pixel screen becomes 1070.
	/// </summary>
	public MyTouch(UnityEngine.Touch touch)
	{
		this.position = new Vector2(touch.position.x, Screen.height - touch.position.y);
		this.fingerId = touch.fingerId;
		this.phase = touch.phase;
	}

	public MyTouch(TouchWrapper touch)
	{
		this.position = new Vector2(touch.position.x, Screen.height - touch.position.y);
		this.fingerId = touch.fingerId;
		this.phase = touch.phase;
	}

	/// <summary>
	/// True for every phase except Ended and Canceled.
	/// </summary>
	public bool InProgress { get { return phase != TouchPhase.Ended && phase != TouchPhase.Canceled; } }

	public override string ToString()
	{
		return phase.ToString() + ", " + position.ToString() + ", " + fingerId.ToString();
	}
}
