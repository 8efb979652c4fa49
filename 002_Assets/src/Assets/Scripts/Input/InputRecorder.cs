/*
 * Records or replays user input. With ReplayFile set, it loads UserActions, scales their positions
 * to the current screen width, and hands each action to InputBroker once it is due. Otherwise,
 * with Record set, it appends a UserAction each tick unless the input matches the previous one,
 * and saves the list on destroy. Ticks come from Update or FixedUpdate, chosen by
 * FixedUpdateInput. Once replay runs out of actions, it clears InputBroker.Replayed.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputRecorder : MonoBehaviour
{
	public static bool fixed_update;
	public static double time_start_replay;
	public static bool Recording { get; private set; }

	public bool Record;
	public string ReplayFile;
	public bool FixedUpdateInput;

	private List<UserAction> actions;
	private int next;

	private void Start()
	{
		fixed_update = FixedUpdateInput;
		time_start_replay = Time.time;
		if (!string.IsNullOrEmpty(ReplayFile))
		{
			actions = Xml_Manager.load_XML(ReplayFile);
			// The scale is current width over recorded width: a recording made at 1920 and played
			// at 960 gives 0.5. A recorded width of zero leaves positions unchanged.
			float scale = Xml_Manager.resolution.x > 0 ? Screen.width / Xml_Manager.resolution.x : 1f;
			if (actions != null)
			{
				foreach (UserAction action in actions)
				{
					action.position *= scale;
					action.click *= scale;
					foreach (TouchWrapper touch in action.touches)
					{
						touch.position *= scale;
						touch.deltaPosition *= scale;
					}
				}
			}
		}
		else if (Record)
		{
			actions = new List<UserAction>();
			Recording = true;
		}
	}

	private void Update()
	{
		if (!fixed_update)
			UpdateInput();
	}

	private void FixedUpdate()
	{
		if (fixed_update)
			UpdateInput();
	}

	private void UpdateInput()
	{
		if (actions == null)
			return;

		double time = Time.time - time_start_replay;
		if (Recording)
		{
			RecordFrame(time);
			return;
		}

		// At most one action advances per tick, so actions due together play on successive ticks.
		// Between them, the last action stays replayed but its touches are cleared after its first
		// tick.
		if (next < actions.Count && actions[next].time <= time)
			InputBroker.Replayed = actions[next++];
		else if (next >= actions.Count)
		{
			InputBroker.Replayed = null;
			actions = null;
		}
		else if (InputBroker.Replayed != null)
			InputBroker.Replayed.touches.Clear();
	}

	private void RecordFrame(double time)
	{
		int buttons = 0;
		for (int i = 0; i < 3; i++)
		{
			if (Input.GetMouseButton(i))
				buttons |= 1 << i;
		}
		Vector3 mouse = Input.mousePosition;
		UserAction last = actions.Count > 0 ? actions[actions.Count - 1] : null;
		// Skips a frame that matches the last one: no touches now or before, the same buttons and
		// the same mouse position.
		if (last != null && Input.touchCount == 0 && last.touches.Count == 0 && last.press_type == buttons && last.position == mouse)
			return;

		UserAction action = new UserAction(time, Input.touchCount > 0 ? 1 : 0, buttons, mouse,
			Input.GetMouseButtonDown(0) ? new Vector2(mouse.x, mouse.y) : Vector2.zero);
		for (int i = 0; i < Input.touchCount; i++)
			action.touches.Add(new TouchWrapper(Input.GetTouch(i)));
		actions.Add(action);
	}

	private void OnDestroy()
	{
		if (Recording && actions != null)
		{
			Xml_Manager.save_XML(actions);
			actions = null;
		}
		Recording = false;
	}
}
