using System;
using UnityEngine;

/// <summary>
/// Elevator that moves between a set of waypoints, opening and closing its cages at each stop.
/// </summary>
public class Lift : BaseMachine<LiftState>, ITriggerableByProxy
{
	/// <summary>
	/// The amount of time the cages should be open
	/// </summary>
	internal const float CageTime = 1.2f;

	/// <summary>
	/// Cache the number of waypoints
	/// </summary>
	internal int WaypointCount;
	/// <summary>
	/// Array of the wheel transforms to rotate the wheels after they're instantiated
	/// </summary>
	internal Transform[] Wheels;
	/// <summary>
	/// Cage pieces
	/// </summary>
	internal Transform[] Cage;
	/// <summary>
	/// Array of pieces to blokc the path while the elevator is in motion
	/// </summary>
	internal Transform[] PathBlockers;

	/// <summary>
	/// Waypoints
	/// </summary>
	public Transform[] Waypoints;
	/// <summary>
	/// Amount of time to wait at each waypoint
	/// </summary>
	public int LiftWait;

	/// <summary>
	/// Allow the Lift to Run once and then stop.
	/// </summary>
	public bool RunOnce;

	/// <summary>
	/// The maximum speed this Lift will accelerate up to
	/// </summary>
	public float MaxSpeed = 1.5f;
	/// <summary>
	/// Speed that the elevator is moving
	/// </summary>
	internal float Speed = 1f;
	/// <summary>
	/// Direction the elevator is moving
	/// </summary>
	internal Vector3 Movement = new Vector3(0, 1f, 0);

	/// <summary>
	/// State passed in by the last trigger
	/// </summary>
	[SerializeThis]
	private int triggerState = 0;
	public int TriggerState
	{
		get
		{
			return triggerState;
		}

		set
		{
			triggerState = value;
		}
	}

	/// <summary>
	/// Elevator cage audio
	/// Audio Prefab
	/// </summary>
	public AudioSource AudioLiftMovemet;
	/// <summary>
	/// Elevator cage audio
	/// Audio Prefab
	/// </summary>
	public AudioSource AudioCageMovement;

	/// <summary>
	/// -1 means the lift has not reached any waypoint yet.
	/// </summary>
	[SerializeThis]
	internal int CurrentWp = -1;
	/// <summary>
	/// When Lift.cs is run the trip automatically starts
	/// </summary>
	public bool AutoRun = true;

	[SerializeThis]
	[SerializeField]
	private bool isEnabled = true;
	public bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			if (isEnabled != value)
			{
				isEnabled = value;
				UpdateEnabled();
			}
		}
	}

	protected internal ActiveObject ActiveObject;
	[SerializeThis]
	protected bool triggerEnabled = true;
	/// <summary>
	/// Is the trigger currently enabled
	/// </summary>
	public bool TriggerEnabled
	{
		get
		{
			return triggerEnabled;
		}
		set { triggerEnabled = value; }
	}					

	protected override void Awake()
	{
		base.Awake();

		// The child names must match these strings exactly.
		Cage = new Transform[2];
		Cage[0] = FindChildRecursive("Cage1");
		Cage[1] = FindChildRecursive("Cage2");
		Wheels = new Transform[3];
		Wheels[0] = FindChildRecursive("Wheel1");
		Wheels[1] = FindChildRecursive("Wheel2");
		Wheels[2] = FindChildRecursive("Wheel3");
		PathBlockers = new Transform[2];
		PathBlockers[0] = FindChildRecursive("PathBlocker0");
		PathBlockers[1] = FindChildRecursive("PathBlocker1");

		ActiveObject = GetComponentInChildren<ActiveObject>();

		// Without assigned Waypoints the count stays 0 until Initialize is called.
		if (Waypoints != null)
		{
			WaypointCount = Waypoints.Length;
		}
	}

	/// <summary>
	/// Reapplies isEnabled to the ActiveObject after a load, because Start skips it on that path.
	/// </summary>
	protected override void OnDeserialized()
	{
		base.OnDeserialized();
		UpdateEnabled();
	}


	/// <summary>
	/// Replaces Waypoints with the collection's children, in hierarchy order, and updates the
	/// cached count.
	/// </summary>
	public void Initialize(GameObject waypointCollection, int liftWait)
	{
		var t = waypointCollection.transform;

		WaypointCount = t.childCount;
		Waypoints = new Transform[WaypointCount];
		for (var i = 0; i < WaypointCount; i++)
		{
			Waypoints[i] = t.GetChild(i);
		}

		LiftWait = liftWait;
	}

	protected void UpdateEnabled()
	{
		if (ActiveObject != null)
		{
			if (isEnabled)
			{
				ActiveObject.TurnOn(true);
			}
			else
			{
				ActiveObject.TurnOff();
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		// A loaded lift keeps its restored state instead of starting a new trip.
		if (this.IsBeingDeserialized())
		{
			return;
		}

		UpdateEnabled();

		// Without AutoRun the lift starts in LiftCageDown instead of starting the trip.
		if (AutoRun)
		{
			ChangeState(GetState<LiftChangeState>());
		}
		else
		{
			ChangeState(GetState<LiftCageDown>());
		}
	}

	/// <summary>
	/// Returns false and leaves TriggerState unchanged when the trigger or the lift is disabled.
	/// The state is stored first so Triggered can read it.
	/// </summary>
	public bool Trigger(int triggerState = 0)
	{
		if (TriggerEnabled && isEnabled)
		{
			TriggerState = triggerState;
			CurrentState.Triggered();
			return true;
		}
		return false;
	}
}
