/*
 * Moves the object around a closed loop of waypoints at constant speed, optionally pausing at each
 * one. Moving lerps from the previous waypoint to the current one over distance/moveSpeed seconds,
 * and Waiting holds for that waypoint's Time. Overshoot time carries into the next phase so
 * frame-size leftovers are not lost.
 */
using UnityEngine;

public class MoveThroughPath : GameBaseBehaviour
{
	private enum State
	{
		Moving,
		Waiting
	}

	[SerializeField]
	protected TimedWaypoint[] waypoints;
	[SerializeThis]
	State state;
	[SerializeThis]
	protected int currentWp;

	[SerializeThis]
	float maxTime;
	[SerializeThis]
	float time;

	[SerializeField]
	private bool isEnabled=true;
    [SerializeField]
	protected float moveSpeed = 1f;

    protected override void Awake()
    {
		base.Awake ();
		if (this.IsBeingDeserialized ()) {
			return;
		}
        // MoveToNextWaypoint increments before use, so a fresh instance heads for index 1, not 0.
        MoveToNextWaypoint();
    }

    private void MoveToNextWaypoint()
    {
        // Wraps the index; with 3 waypoints, 2 goes to 0.
        currentWp = (currentWp + 1) % waypoints.Length;

        float dist = (waypoints[currentWp].WP.position - CachedTransform.position).magnitude;
        // Leg duration is measured from the current position; a distance of 4 at speed 1 gives 4
        // seconds.
        maxTime = dist / moveSpeed;
        state = State.Moving;
    }

    private void Update ()
    {
		if (LevelSerializer.IsDeserializing) {
			return;
		}

        if(!isEnabled)
            return;

        time += Time.deltaTime;

        switch (state)
        {
            case State.Moving:
                UpdateMove();
                break;
            case State.Waiting:
                UpdateWait();
                break;
        }        
	}	
    
    private void UpdateMove()
    {
        if(time >= maxTime)
        {
            // Snaps exactly onto the waypoint so overshoot from the last frame is not shown.
            CachedTransform.position = waypoints[currentWp].WP.position;
            if(waypoints[currentWp].Time > 0f)
            {
				// Keeps the excess time, so the wait starts partly elapsed.
				time -= maxTime;
                maxTime = waypoints[currentWp].Time;
                state = State.Waiting;
            }
            else
            {
				time -= maxTime;
                MoveToNextWaypoint();
            }            
        }
        else
        {
            int prevWp = currentWp - 1;
            // The previous index wraps, so waypoint 0 lerps from the last waypoint.
            if(prevWp < 0) prevWp += waypoints.Length;
            CachedTransform.position = Vector3.Lerp(waypoints[prevWp].WP.position, waypoints[currentWp].WP.position, time / maxTime);
        }
    }

    private void UpdateWait()
    {
        if(time >= maxTime)
        {
			time -= maxTime;
            MoveToNextWaypoint();
        }
    }
}
