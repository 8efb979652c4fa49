using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One recorded input frame: its time since the recording started, the kind of input (0 mouse, 1 touch),
/// the mouse buttons held (bit per button), the mouse position, the point where a click started this frame
/// (else zero) and the touches.
/// </summary>
public class UserAction
{
	public double time;
	public int type;
	public int press_type;
	public Vector3 position;
	public Vector2 click;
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
