/*
 * Turns mouse and touch input into a per-update list of Gesture values that other code reads
 * through static methods. Each UpdateGame pass clears the list and adds swipes queued from the
 * TouchKit recognizer. It then adds pinch start, update and end gestures from two tracked fingers,
 * and whatever each finger's pooled TouchState produces. With no touches on screen, the left mouse
 * button is simulated as finger 0 and its clicks are logged to InputLog. UpdateGame runs from
 * either Update or FixedUpdate, chosen by InputRecorder.fixed_update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Gestures : Singleton<Gestures>
{
	/// <summary>
	/// Set on each update with no touches on screen: true when the mouse produced a sample (press,
	/// hold or release), false otherwise. Left unchanged while touches are present.
	/// </summary>
	public static bool clicked = false;

	[SerializeField] private bool debugSwipes = false;
	[SerializeField] private bool pauseOnSwipe = false;
	public readonly static float DoubleTapTime = 0.7f;
	public readonly static float DoubleTapToleranceMm = 10f;

	public static float DoubleTapTolerancePx { get; private set; }
	public static float MinDragMovementPx { get; private set; }

	public static IList<Gesture> CurrentGestures { get { return Instance.readOnlyGestures; } }
	public static bool GestureAvailable { get { return Instance.gestures.Count > 0; } }

	public int PinchFingerId1 { get { return pinchFinger1; } }
	public int PinchFingerId2 { get { return pinchFinger2; } }
	public bool PinchInProgress { get { return pinchFinger1 > -1 && pinchFinger2 > -1; } }
	public float HoldTime = 1f;
	public float TurnPointsDistance = 10;

	List<Gesture> gestures;
	List<Gesture> touchKitGestures;
	/// <summary>
	/// Wraps gestures itself rather than a copy, so CurrentGestures shows the current list
	/// contents.
	/// </summary>
	IList<Gesture> readOnlyGestures;

	bool lastMouseDown = false;
	Vector2 lastMousePos;

	Pool<TouchState> pool;
	Dictionary<int, TouchState> touchStates;
	/// <summary>
	/// Shared result buffer for every GetGestures overload. Each call clears it, so a caller that
	/// still needs an earlier result must copy it first.
	/// </summary>
	List<Gesture> returnList;

	int pinchFinger1, pinchFinger2;
	float pinchOrigDistance;
	float pinchOrigAngle;

	Dictionary<int, MyTouch> touches;


	protected override void InitSingleton()
	{
		InputLog.AddLine ("List of actions cought by Gestures.cs.\n");
		
		pool = new Pool<TouchState>();
		touchStates = new Dictionary<int, TouchState>();
		gestures = new List<Gesture>();
		readOnlyGestures = new System.Collections.ObjectModel.ReadOnlyCollection<Gesture>(gestures);
		returnList = new List<Gesture>();
		touches = new Dictionary<int, MyTouch>();
		touchKitGestures = new List<Gesture>();

		pinchFinger1 = pinchFinger2 = -1;
		pinchOrigDistance = 0f;
		pinchOrigAngle = 0f;

		// When Screen.dpi is plausible (25 to 1000), the tolerance is 10 mm converted to pixels:
		// at 254 dpi that is 100 px, making MinDragMovementPx 20 px. Otherwise, including a dpi of
		// 0, it falls back to 4% of screen width, which is 76.8 px on a 1920-pixel screen.
		float dpi = Screen.dpi;
		if(dpi >= 25f && dpi <= 1000f)
		{
			float pixelsPerMm = dpi / 25.4f;
			DoubleTapTolerancePx = DoubleTapToleranceMm * pixelsPerMm;
		}
		else
		{
			DoubleTapTolerancePx = Screen.width * 0.04f;
		}
		MinDragMovementPx = DoubleTapTolerancePx * 0.2f;

		// Swipes arrive as TouchKit events outside UpdateGame, so they are queued in
		// touchKitGestures and merged at the start of the next update.
		jumpSwipeRecognizer = new TKJumpSwipeRecognizer(minDistance:30, timeToSwipe:1, debug:debugSwipes);
		jumpSwipeRecognizer.gestureRecognizedEvent += JumpSwipeRecognized;
		TouchKit.addGestureRecognizer(jumpSwipeRecognizer);

	}

	void JumpSwipeRecognized(TKJumpSwipeRecognizer recognizer)
	{
		// Some over-weird behavior is happening when user is trying to zoom using two fingers - JumpSwipeRecognizer is raising this event even if he's not meant to
		// To fix that I added additional condition to not handle swiping when player is trying to zoom in
		// The issue was discovered as certain passive input from GamePlay_GUI.cs script (PauseMenuActivate part to be precise) was keep activating
		if (PinchInProgress == true)
			return;

		touchKitGestures.Add (new Gesture () { 
			Type = GestureType.Swipe,
			Position = recognizer.SwipeStartPoint,
			SwipeDirection = recognizer.completedSwipeDirection,
		});

		// With both debug flags set, each recognized swipe pauses the game, and UpdateGame
		// unpauses it after 2 seconds of CustomTime.guiDeltaTime.
		if (debugSwipes && pauseOnSwipe)
		{
			Singleton<GameManager>.Instance.PauseGame();
			gamePaused = true;
			pauseTime = 0;
		}
	}



	public static void RemoveGesture(int idx)
	{
		Instance.gestures.RemoveAt(idx);
	}

	public static void RemoveGesture(Gesture gesture)
	{
		// Matches on both Type and Id and removes only the first such gesture.
		for (int i = 0; i < Instance.gestures.Count; ++i)
		{
			if(Instance.gestures[i].Type == gesture.Type)
			{
				if(Instance.gestures[i].Id == gesture.Id)
				{
					Instance.gestures.RemoveAt(i);
					break;
				}
			}
		}
	}

	public static void RemoveGesturesForFinger(int fingerId)
	{
		// Walks backwards so that removing an entry does not shift entries still to be checked.
		for (int i = Instance.gestures.Count - 1; i >= 0; i--)
		{
			if (Instance.gestures[i].Id == fingerId)
				Instance.gestures.RemoveAt(i);
		}
	}

	static bool IsTypeInArray(GestureType type, GestureType[] types)
	{
		for(int i = 0; i < types.Length; ++i)
		{
			if(type == types[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first gesture in list order whose type is among types, or null when none matches
	/// or types is empty.
	/// </summary>
	public static Gesture? GetGesture (params GestureType[] types)
	{
		for (int i = 0; i < Instance.gestures.Count; ++i) {
			if(IsTypeInArray(Instance.gestures[i].Type, types))
			{
				return Instance.gestures[i];
			}
		}

		return null;
	}

	public static List<Gesture> GetGestures (params GestureType[] types)
	{
		Instance.returnList.Clear ();

		for (int i = 0; i < Instance.gestures.Count; ++i)
		{
			if(IsTypeInArray(Instance.gestures[i].Type, types))
			{
				Instance.returnList.Add(Instance.gestures[i]);
			}
		}

		return Instance.returnList;
	}

	public static Gesture? GetGesture (int fingerId, params GestureType[] types)
	{
		for (int i = 0; i < Instance.gestures.Count; ++i) {
			if(Instance.gestures[i].Id == fingerId)
			{
				if(IsTypeInArray(Instance.gestures[i].Type, types))
					return Instance.gestures[i];
			}
		}

		return null;
	}

	public static List<Gesture> GetGestures(int fingerId, params GestureType[] types)
	{
		Instance.returnList.Clear ();

		for (int i = 0; i < Instance.gestures.Count; ++i)
		{
			if(Instance.gestures[i].Id == fingerId)
			{
				if(IsTypeInArray(Instance.gestures[i].Type, types))
					Instance.returnList.Add(Instance.gestures[i]);
			}
		}

		return Instance.returnList;
	}

	public static List<Gesture> GetGestures(int fingerId)
	{
		Instance.returnList.Clear();

		for (int i = 0; i < Instance.gestures.Count; ++i)
		{
			if (Instance.gestures[i].Id == fingerId)
				Instance.returnList.Add(Instance.gestures[i]);
		}

		return Instance.returnList;
	}

	MyTouch? GetMouseTouch()
	{
		MyTouch? touch = null;

		// The mouse acts as finger 0. It gives Began on the first held frame, then Moved or
		// Stationary by comparing with the previous position, and a single Ended on release. While
		// the button stays up it returns null.
		Vector2 mousePos = InputBroker.mousePosition.Vec2XY().FlipY();
		if (InputBroker.GetMouseButton(0))
		{
			if (lastMouseDown == false)
			{
				lastMouseDown = true;
				touch = new MyTouch(mousePos, 0, TouchPhase.Began);
			}
			else
			{
				touch = new MyTouch(mousePos, 0, mousePos == lastMousePos ? TouchPhase.Stationary : TouchPhase.Moved);
			}
		}
		else if (lastMouseDown)
		{
			touch = new MyTouch(mousePos, 0, TouchPhase.Ended);
			lastMouseDown = false;
		}

		lastMousePos = mousePos;
		return touch;
	}

	void UpdateTouchState(MyTouch touch)
	{
		TouchState state;
		// A finger seen for the first time takes a pooled TouchState, reset before use. Ended or
		// Canceled returns that state to the pool after its last gestures are collected, so a
		// reused fingerId starts fresh.
		if (!touchStates.TryGetValue(touch.fingerId, out state))
		{
			state = pool.GetItem();
			state.Reset();
			touchStates[touch.fingerId] = state;
		}

		gestures.AddRange(state.Update(touch));

		if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			touchStates.Remove(touch.fingerId);
			pool.FreeItem(state);
		}
	}

	void HandlePinch()
	{
		// Handle canceling of pinch gesture
		MyTouch touch;

		bool shouldEnd = false;
		// Finger 2 is checked first; if finger 1 then drops, finger 2 moves into slot 1. PinchEnd
		// is emitted only when both slots were filled, so losing a lone tracked finger ends
		// nothing.
		if (pinchFinger2 > -1)
		{
			if (touches.TryGetValue(pinchFinger2, out touch) == false ||
			    touch.phase == TouchPhase.Canceled ||
			    touch.phase == TouchPhase.Ended)
			{
				shouldEnd = true;
				pinchFinger2 = -1;
			}
		}
		if (pinchFinger1 > -1)
		{
			if (touches.TryGetValue(pinchFinger1, out touch) == false ||
			    touch.phase == TouchPhase.Canceled ||
			    touch.phase == TouchPhase.Ended)
			{
				if (pinchFinger2 > -1)
					shouldEnd = true;
				pinchFinger1 = pinchFinger2;
				pinchFinger2 = -1;
			}
		}

		if (shouldEnd)
			gestures.Add(new Gesture() { Type = GestureType.PinchEnd, Id = -1 });

		// Look for new pinch gestures as long as no pinch is in progress
		if (PinchInProgress == false)
		{
			foreach (var t in touches.Values)
			{
				// Only touches in their Began phase fill slots. The first fills slot 1 if it is
				// empty. The next fills slot 2, emits PinchStart at the midpoint with Delta (1,
				// 0), meaning unchanged scale and zero rotation, and records the distance and
				// angle baseline.
				if (t.phase == TouchPhase.Began)
				{
					// This is second finger on screen, fire pinch start gesture
					if (pinchFinger1 == -1)
					{
						pinchFinger1 = t.fingerId;
					}
					else if (pinchFinger2 == -1)
					{
						pinchFinger2 = t.fingerId;

						var origTouch = touches[pinchFinger1];
						Vector2 origin = (t.position + origTouch.position) * 0.5f;

						gestures.Add(new Gesture() { Type = GestureType.PinchStart, Id = -1, Position = origin, Delta = new Vector2(1f, 0f) });

						pinchOrigDistance = Vector2.Distance(t.position, origTouch.position);
						Vector2 pinchOrigDiff = t.position - origTouch.position;
						pinchOrigAngle = Mathf.Atan2(pinchOrigDiff.y, pinchOrigDiff.x);
						break;
					}
				}
			}
		}
		else {
			// Pinch is in progress
			var first = touches[pinchFinger1];
			var second = touches[pinchFinger2];

			Vector2 middle = (first.position + second.position) * 0.5f;
			Vector2 pinchDelta;

			float pinchCurrDistance = Vector2.Distance(first.position, second.position);
			Vector2 pinchCurrDiff = second.position - first.position;
			float pinchCurrAngle = Mathf.Atan2(pinchCurrDiff.y, pinchCurrDiff.x);
			// Delta.x is the distance ratio to the start: fingers 100 px apart that spread to 150
			// px give 1.5. Delta.y is the change in angle in degrees, passed through WrapDegrees.
			// Both use second minus first, matching how the baseline was taken.
			pinchDelta.x = pinchCurrDistance / pinchOrigDistance;
			pinchDelta.y = fenrenix.MathHelpers.Angles.WrapDegrees((pinchCurrAngle - pinchOrigAngle) * Mathf.Rad2Deg);

			gestures.Add(new Gesture() { Type = GestureType.Pinch, Id = -1, Position = middle, Delta = pinchDelta });
		}
	}

	TKJumpSwipeRecognizer jumpSwipeRecognizer;

	bool gamePaused;
	float pauseTime;

	void OnGUI()
	{
		if (!debugSwipes)
			return;

		if(Event.current.type == EventType.Repaint)
		{
			// Draws the recorded swipe path, with each point's y mirrored against Screen.height
			// before drawing.
			for (int i = 0; i < jumpSwipeRecognizer.Points.Count - 1; i++)
			{
				var p1 = jumpSwipeRecognizer.Points[i];
				var p2 = jumpSwipeRecognizer.Points[i + 1];
				p1.y = Screen.height - p1.y;
				p2.y = Screen.height - p2.y;
				Drawing.DrawLine(p1, p2, jumpSwipeRecognizer.PointsColor, 4);
			}
		}
	}

	private void UpdateGame ()
	{
		if (gamePaused)
		{
			pauseTime += CustomTime.guiDeltaTime;
			if (pauseTime >= 2)
			{
				Singleton<GameManager>.Instance.UnpauseGame();
				gamePaused = false;
			}
		}

		// The list holds only this update's gestures, refilled in order: queued swipes, pinch
		// gestures, then per-finger gestures.
		gestures.Clear();

		// Add TouchKit calculated gestures that wouldn't otherwise fit in here
		for (int i = 0; i < touchKitGestures.Count; i++)
			gestures.Add(touchKitGestures[i]);

		touchKitGestures.Clear();

		// Read even when touches exist, so the mouse press state stays current; the sample is used
		// only when there are no touches.
		MyTouch? mouseTouch = GetMouseTouch();

		// There's no touches at all
		if (InputBroker.touchCount == 0)
		{
			if (mouseTouch != null)
			{
				clicked = true;

				double time = Time.time - InputRecorder.time_start_replay;
				InputLog.AddLine("  - MOUSE_LEFT click - time: " + String.Format("{0:0.000}", time));
				InputLog.AddLine("     - X: " + mouseTouch.Value.position.x / Screen.width 
				                + "     - Y: " + mouseTouch.Value.position.y / Screen.width
				                + "   mouse: " + InputBroker.mousePosition);
				UpdateTouchState(mouseTouch.Value);
			}
			else {
				clicked = false;
			}
		}
		else {
			touches.Clear();
			// Every touch is indexed by fingerId first, so HandlePinch sees all fingers of this
			// frame.
			for (int i = 0; i < InputBroker.touchCount; ++i)
			{
				var touch = new MyTouch(InputBroker.GetTouch(i));
				touches[touch.fingerId] = touch;
			}

			// This needs to run separately before using the retrieved touches, so
			// we can cancel some of them
			HandlePinch();

			for (int i = 0; i < InputBroker.touchCount; ++i)
			{
				var touch = new MyTouch(InputBroker.GetTouch(i));

				UpdateTouchState(touch);
			}
		}
	}
	
	// Hack, prevents Update() from taking into account the Update() serialized actions
	void Update()
	{
		// Exactly one of Update and FixedUpdate drives UpdateGame, chosen by
		// InputRecorder.fixed_update.
		if(!InputRecorder.fixed_update)
        	UpdateGame ();
	}
	
	// Hack, prevents FixedUpdate() from taking into account the FixedUpdate() serialized actions
	void FixedUpdate()
	{
		if(InputRecorder.fixed_update)
        	UpdateGame ();
	}
	
	void OnDestroy()
	{
		InputLog.SaveLines();
	}
}
