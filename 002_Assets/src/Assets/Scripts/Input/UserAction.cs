using System.Collections.Generic;
using UnityEngine;

// One recorded input frame: type 0 mouse, 1 touch; press_type a bit per mouse button held; click where a click started.
public class UserAction
{
	/// <summary>
	/// Seconds since recording started, compared with the same clock during replay.
	/// </summary>
	public double time;
	public int type;
	public int press_type;
	public Vector3 position;
	public Vector2 click;
	/// <summary>
	/// Replay clears this list after the action's frame, so its touches are delivered once.
	/// </summary>
	public List<TouchWrapper> touches = new List<TouchWrapper>();

	public UserAction(double time, int type, int press_type, Vector3 position, Vector2 click)
	{
		this.time = time;
		this.type = type;
		this.press_type = press_type;
		this.position = position;
		this.click = click;
	}
}
