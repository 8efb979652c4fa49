/*
 * Sends a Driller around a loop of waypoints while Running, which the IEnableable IsEnabled
 * property also controls. Whenever the driller is idle, Update opens or closes the doors paired
 * with the waypoint just reached, sends the driller to the next waypoint and advances the index
 * with wraparound. A fresh load starts the drill and lights in Start, while a restored one keeps
 * its saved index.
 */
using UnityEngine;

public class DrillerLevel02 : GameBaseBehaviour, IEnableable
{
    [SerializeThis]
    [SerializeField]
    protected bool running;
    [SerializeField]
    protected Transform[] Waypoints;
    [SerializeField]
    protected EnemyDoor[] Doors;
    [SerializeField]
    protected int OpenDoorIndex;

    /// <summary>
    /// Index of the next waypoint to send; after a MoveTo it already points one past the current
    /// target.
    /// </summary>
    [SerializeThis]
    protected int currentWaypoint;
    protected Driller driller;

    public bool Running
    {
        get
        {
            return running;
        }
        set
        {
            running = value;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return Running;
        }
        set
        {
            Running = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        driller = GetComponent<Driller>();

        if (this.IsBeingDeserialized())
        {
            return;
        }

        CheckWaypoints();
        currentWaypoint = 0;
    }

    private void Start()
    {
        if (this.IsBeingDeserialized())
        {
            return;
        }

        driller.StartDrilling();
        driller.LightsEnabled = true;
    }

    private void OnDeserialized()
    {
        CheckWaypoints();
    }

    protected void CheckWaypoints()
    {
        // Disabling the component stops Update, which would otherwise index an empty array and
        // take a modulo by zero.
        if (Waypoints.Length == 0)
        {
            Debug.LogError("No waypoints set for driller");
            enabled = false;
        }
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        if (!running)
        {
            return;
        }

        if (!driller.Moving)
        {
            //  Open or close the enemy doors bound to the waypoint just reached
            if (Doors.Length > 0)
            {
                // currentWaypoint is one past the target just reached, so one less is that
                // waypoint, wrapping 0 to the last index; on the very first call this gives the
                // last index.
                int prevWaypoint = currentWaypoint - 1;
                if (prevWaypoint < 0)
                {
                    prevWaypoint += Waypoints.Length;
                }
                for (int i = 0; i < Doors.Length; ++i)
                {
                    // Doors take consecutive waypoint pairs from OpenDoorIndex: with OpenDoorIndex
                    // 1 and six waypoints, door 0 opens at 1 and closes at 2, and door 1 opens at
                    // 3 and closes at 4.
                    int openDoorWaypoint = (OpenDoorIndex + i * 2) % Waypoints.Length;
                    int closeDoorWaypoint = (OpenDoorIndex + i * 2 + 1) % Waypoints.Length;
                    if (prevWaypoint == openDoorWaypoint)
                    {
                        Doors[i].Open();
                    }
                    else if (prevWaypoint == closeDoorWaypoint)
                    {
                        Doors[i].Close();
                    }
                }
            }


            driller.MoveTo(Waypoints[currentWaypoint].position);
            currentWaypoint = (currentWaypoint + 1) % Waypoints.Length;
        }
    }
}
