/*
 * Drives an IScriptedMovementTarget through a fixed waypoint list. It issues one Movement.MoveTo
 * per waypoint and advances when the movement reports Stopped. Awake converts relative waypoints
 * to world positions and, with AlsoInReverse, appends the return trip. Go and GoBack start a run
 * forward or backward, or only flip Direction while a run is in progress. At the end, Update
 * restores the saved movement type, disables the component and restarts if the target loops.
 */
using Assets.Scripts.Geometry;
using UnityEngine;

public class ScriptedMovement : GameBaseBehaviour
{
	[SerializeField]
	protected bool RelativeWaypoints;
	[SerializeField]
	protected bool UseManhattanMovement = true;
	[SerializeField]
	protected bool ChangeSellerioState = true;
	[SerializeField]
	protected Vector3[] Waypoints;
	public bool AlsoInReverse = false;
	[SerializeThis]
	protected bool isMoving;

	[SerializeThis]
	protected int direction;
	[SerializeThis]
	protected bool directionChanged;
	[SerializeThis]
	protected IScriptedMovementTarget target;
	[SerializeThis]
	protected CharacterMovementType previousMovementType;
	[SerializeThis]
	protected int curWP;

    public bool IsMoving
    {
		get
		{
			return isMoving;
		}
		private set
		{
			isMoving = value;
		}
    }

    protected int Direction
    {
		get
		{
			return direction;
		}
		set
		{
			// Only a real change sets directionChanged; Update uses the flag to cut the current
			// leg short.
			if(direction != value)
			{
				direction = value;
				this.directionChanged = true;
			}
		}
    }		
    public int WaypointsCount
    {
		get
		{
			return Waypoints.Length;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// The reverse trip is built only for more than 2 waypoints; otherwise waypoints are
		// converted in place.
		if(AlsoInReverse && WaypointsCount > 2)
		{
			// Size 2n-2 because the reverse copy leaves out both end points: A,B,C,D becomes
			// A,B,C,D,C,B.
			var allWaypoints = new Vector3[WaypointsCount + WaypointsCount - 2];
			for (int i = 0; i < Waypoints.Length; i++)
			{
				if(RelativeWaypoints)
				{
					allWaypoints[i] = Waypoints[i] + CachedTransform.position;
				}
				else
				{
					allWaypoints[i] = Waypoints[i];
				}
			}
			// Starting at 2 skips the last waypoint, which is already present, and begins with
			// index n-2.
			int idx = 2;
			for (int i = WaypointsCount; i < WaypointsCount + WaypointsCount - 2; i++)
			{
				if(RelativeWaypoints)
				{
					allWaypoints[i] = Waypoints[WaypointsCount - idx] + CachedTransform.position;
				}
				else
				{
					allWaypoints[i] = Waypoints[WaypointsCount- idx];
				}
				idx++;
			}
			Waypoints = allWaypoints;
		}
		else
		{
			for (int i = 0; i < Waypoints.Length; i++)
			{
				if(RelativeWaypoints)
				{
					Waypoints[i] = Waypoints[i] + CachedTransform.position;
				}
				else
				{
					Waypoints[i] = Waypoints[i];
				}
			}
		}
	}



	private void Start()
	{
		if (this.IsBeingDeserialized ()) {
			return;
		}

		if (!IsMoving) {
			// Kept disabled while idle, because Update dereferences target, which StartMovement
			// sets.
			enabled = false;
		}

	}

	private void OnDeserialized()
	{
		// After loading, the enabled state follows the saved IsMoving.
		enabled = IsMoving;
	}




	public void Go(IScriptedMovementTarget target)
	{
		if(IsMoving)
		{
            // While running, only the direction flips. If the mover was heading to waypoint 3,
            // Update stops it and sends it to waypoint 2.
            Direction = 1;
		}
		else
		{
            StartMovement(target);
		}
	}    
	public void GoBack(IScriptedMovementTarget target)
	{
		if(IsMoving)
		{
            Direction = -1;
		}
		else
		{
            StartMovement(target, true);
		}
	}
    protected void StartMovement(IScriptedMovementTarget target, bool backwards = false)
	{
		// With no waypoints nothing starts and IsMoving stays false.
		if (Waypoints == null || Waypoints.Length == 0) {
			return;
		}
        IsMoving = true;

        this.target = target;
        enabled = true;

        // The current movement is stopped before the movement type is switched and the first
        // MoveTo is issued.
        target.Movement.Stop();

        Direction = backwards ? -1 : 1;
 		
		target.ScriptedMovementStarted(Direction, ChangeSellerioState);

        // Saved here so Update can restore it when the run finishes.
        previousMovementType = target.Movement.MovementType;
		target.Movement.MovementType = UseManhattanMovement ? CharacterMovementType.Manhattan : CharacterMovementType.Diagonals;

		// A backward run starts at the last waypoint.
		curWP = backwards ? Waypoints.Length-1 : 0;

        directionChanged = false;
		target.ScriptedMovementNextWP(Direction, curWP, ChangeSellerioState);
		
		target.Movement.MoveTo(GetWaypoint(curWP), RotationType.Through180, true);
	}
	
	private void Update()
	{
		if (LevelSerializer.IsDeserializing) {
			return;
		}

        // Waits while the target is still moving, unless a direction change requires stopping it
        // now.
        if(target.Movement.State != MovementState.Stopped)
        {
            if (!directionChanged)
                return;
            directionChanged = false;
            target.Movement.Stop();
        }


		curWP += Direction;
		// Leaving the valid range ends the run; with 4 waypoints a forward run ends when curWP
		// reaches 4.
		if(curWP >= 0 && curWP < Waypoints.Length)
		{
			target.ScriptedMovementNextWP(Direction, curWP, ChangeSellerioState);
			target.Movement.MoveTo(GetWaypoint(curWP), RotationType.Through180, true);
		}
		else
		{
			target.ScriptedMovementFinished(Direction);

			target.Movement.MovementType = previousMovementType;
			IsMoving = false;
			enabled = false;
			if(target.IsMovementLooped())
			{
				// IsMoving is already false, so Go calls StartMovement and begins a fresh forward
				// run.
				Go(target);
			}
		}
	}

	public Vector3 GetFirstWaypoint()
	{
        return GetWaypoint(0);
	}
	public Vector3 GetLastWaypoint()
	{
        return GetWaypoint(Waypoints.Length-1);
	}

	public Vector3 GetWaypoint(int idx)
	{
		// During play, Awake has already converted relative waypoints; in the editor the offset is
		// added here so gizmos follow the object.
		if (Application.isPlaying || !RelativeWaypoints) {
			return Waypoints [idx];
		} else {
			return Waypoints [idx] + CachedTransform.position;
		}
    }

    private void OnDrawGizmos ()
    {
		if (Waypoints == null || Waypoints.Length == 0) {
			return;
		}
		Gizmos.color = Color.red;
		for (int i = 0; i < Waypoints.Length; i++)
		{
			Gizmos.DrawWireSphere(GetWaypoint(i), 0.3f);
			if(i > 0)
			{
				Gizmos.DrawLine(GetWaypoint(i), GetWaypoint(i- 1));
			}
		}
	}
}
