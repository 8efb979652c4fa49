/*
 * An on-screen stick that pans the active camera from touch drags or from the CameraPan control
 * axes. Both paths move the PanControlButton knob within 2 world units of its rest position, feed
 * a velocity to AddPanVelocity, and switch off the ActiveObject cursor. Ending the drag, or
 * letting the axes return to zero, calls ResetPan, which recentres the knob and the camera pan.
 */
using System;
using Assets.Scripts.Events;
using UnityEngine;

using Vector2 = UnityEngine.Vector2;


public class Gui3CameraPan : Gui3DragArea
{
	#region declarations
				
	protected const float MoveRadius = 2.0f; // In world units
	protected const float Sensitivity = 0.08f;

	protected Transform button;
	protected Vector3 origPos;
	protected Vector3 curPos;
	protected ActiveObject activeObject;
	protected Boolean pannedByKeys = false;
	public MeshRenderer BaseMesh;
	public MeshRenderer ButtonMesh;
		
	#endregion
	
	#region initialization

	protected override void Awake()
	{
		base.Awake();

		button = FindChildRecursive("PanControlButton");
		origPos = button.localPosition;
		curPos = origPos;
		pannedByKeys = false;
		activeObject = GetComponentInChildren<ActiveObject>();
	}


	private void Start()
	{
		EventManager.Register<UpdateGuiVisibilityEvent>(UpdateGuiVisibilityEventHandler);
		
		// The handler ignores its argument, so calling it with null applies the current visibility
		// at startup.
		UpdateGuiVisibilityEventHandler(null);
	}
	
	protected virtual void OnDestroy()
	{
		EventManager.Unregister<UpdateGuiVisibilityEvent>(UpdateGuiVisibilityEventHandler);
	}
	
	private void UpdateGuiVisibilityEventHandler(UpdateGuiVisibilityEvent data)
	{
		bool enable =
			!Singleton<GameManager>.Instance.CinematicsDisplayed &&
				!Singleton<GameManager>.Instance.MenuDisplayed &&
				!Singleton<GameManager>.Instance.GamepadConnected &&
				!Singleton<GameManager>.Instance.LevelFinishedDisplayed &&
				Singleton<GameManager>.Instance.AllowGUI &&
				Singleton<GameManager>.Instance.ActiveCamera.TmpLookArea == null;


		// Deactivate GUI roots
		BaseMesh.enabled = enable;
		ButtonMesh.enabled = enable;
		button.gameObject.SetActive(enable);
	}
	
	#endregion
	
	#region gui handling
	protected override void OnDrag(UnityEngine.Vector2 delta)
	{
		// curPos keeps the full accumulated offset and only the shown position is clamped. After a
		// long drag, the knob stays at the rim while curPos keeps moving.
		curPos -= delta.Vec3XY() * Sensitivity;
		Vector3 localPos = Vector3.ClampMagnitude(curPos - origPos, 2.0f);
		button.localPosition = origPos + localPos;
		
		// The camera is driven by the raw drag delta with Y negated, not by the knob offset.
		if (Singleton<GameManager>.Instance.ActiveCamera != null)
			Singleton<GameManager>.Instance.ActiveCamera.AddPanVelocity(delta.NegateY());
		
		// If enabled, turn cursor off
		if (activeObject.IsEnabled)
		{
			activeObject.TurnOff(Color.yellow, true);
		}
	}

	protected void ResetPan()
	{
		curPos = origPos;
		button.localPosition = origPos;
		
		// Call ResetPan function in CinematicsCamera
		if (Singleton<GameManager>.Instance.ActiveCamera != null)
			Singleton<GameManager>.Instance.ActiveCamera.ResetPan();
	}
	
	protected override void OnDragEnd(UnityEngine.Vector2 delta)
	{
		ResetPan();
	}

	protected override void DragStarted()
	{
		EventManager.FireEvent(new CameraPanStartedEvent(this));
	}
	
	#endregion

	#region controls
	private void Update()
	{
		// Get axes
		Vector2 axes = Singleton<GameManager>.Instance.Controls.CameraPan();

		// If moving stick, update the GUI
		if (axes.x != 0.0f || axes.y != 0.0f)
		{
			pannedByKeys = true;
			
			// Example: axes of (0.5, 0) put the knob 1 unit from rest, while axes of (1, 1) give a
			// length of 2.83, clamped to 2. The velocity sent is the knob's move since the last
			// frame divided by 0.08, so a 1-unit jump from rest gives 12.5.
			Vector3 localPos = Vector3.ClampMagnitude(new Vector3(-axes.x * MoveRadius, axes.y * MoveRadius, 0.0f), MoveRadius);
			Vector3 tmpPos = origPos + localPos;
			Vector3 delta = (tmpPos - curPos) / Sensitivity;
			curPos = tmpPos;
			button.localPosition = curPos;
			
			if (Singleton<GameManager>.Instance.ActiveCamera != null)
				Singleton<GameManager>.Instance.ActiveCamera.AddPanVelocity(delta.Vec2XY().NegateX());
			
			// If enabled, turn cursor off
			if (activeObject.IsEnabled)
			{
				activeObject.TurnOff(Color.yellow, true);
			}
		}
		else
		{
			// pannedByKeys makes the reset happen once when the stick returns to centre. It also
			// keeps the reset from interrupting a touch drag.
			if (pannedByKeys)
			{
				pannedByKeys = false;
				ResetPan();
			}
		}
	}
	
	#endregion
}
