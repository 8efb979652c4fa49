/*
 * Runs a lift that travels between Waypoints, with a door that swings in response to a sensor. A
 * Sellerio entering or leaving sellerioSensor sets the desired door state. Trigger, a floor button
 * or a FloorSelectorHexa selection calls MoveToWaypoint, which records the start, end and duration
 * of a trip. Update first animates the door; for a moving lift it then closes the door, waits
 * until it is shut, and only then slides the lift with a smoothed lerp. MoveStarted, MoveFinished
 * or ExitLift fire around the trip, and the current waypoint is mirrored to the selector's
 * CurrentFloorIndex.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;
using System.Collections;

public class CapsuleLift : GameAction, ITriggerableByProxy
{
    /// <summary>
    /// Seconds for the door to swing fully open or fully shut.
    /// </summary>
    protected const float DoorOpenTime = 0.6f;
    /// <summary>
    /// Speed in units per second, so trip time is distance / 6.
    /// </summary>
    protected const float MoveSpeed = 6f;

    [SerializeThis]
    private int triggerState;

    // round door towards the center of the lift
    protected Transform liftDoor;

    protected enum DoorState
    {
        Closed,
        Opening,
        Open,
        Closing,
    }

    [SerializeThis]
    protected DoorState doorState;
    [SerializeThis]
    protected DoorState desiredDoorState;
    [SerializeThis]
    protected float doorTime;

    // fast-moving lift that has waypoints that are destinations

    public Transform[] Waypoints;

    [SerializeField]
    protected TriggerHelper sellerioSensor;

    // gets initialized based on its transform position.
    [SerializeThis]
    protected int currentWaypoint;

    
    /// <summary>
    /// The setter also updates the floor selector, so it can only be used after Awake has found
    /// _floorSelectorHexa.
    /// </summary>
    public int CurrentWaypoint
    {
        get
        {
            return currentWaypoint;
        }
        protected set
        {
            currentWaypoint = value;
            _floorSelectorHexa.CurrentFloorIndex = currentWaypoint;
        }
    }

    protected enum LiftState
    {
        Waiting,
        Moving,
    }

    [SerializeThis]
    protected LiftState liftState;

    [SerializeThis]
    protected Vector3 moveStart;

    [SerializeThis]
    protected Vector3 moveEnd;

    [SerializeThis]
    protected float moveTime;

    [SerializeThis]
    protected float timeToMove;

    public event EventHandler MoveStarted;
    public event EventHandler MoveFinished;
    public event EventHandler ExitLift;

    public AudioSource audioLiftStart;
    public AudioSource audioLiftStop;
    public AudioSource audioLiftDoor;

    [SerializeField]
    private GUIButtonObject _guiButtonObject;

    private GUIButtonNumbered[] _floorButtons;

    private Transform _floorSelector;

    private FloorSelectorHexa _floorSelectorHexa;

    private bool _triggerEnabled = true;

    #region Overriding DynamicTriggerable

    /// <summary>
    /// Controls the triggering of the object.
    /// </summary>
    public bool TriggerEnabled
    {
        get { return _triggerEnabled; }
        set { _triggerEnabled = value; }
    }

    /// <summary>
    /// Moves the lift to the waypoint given by the trigger state.
    /// </summary>
    /// <param name="triggerState">"The index of the target waypoint."</param>
    /// <returns>returns if the trigger was successful or not.</returns>
    public bool Trigger(int triggerState)
    {
        if (!TriggerEnabled || LiftMoving)
        {
            return false;
        }

        MoveToWaypoint(triggerState);

        // Recorded even when the lift was already at that waypoint and only ExitLift fired.
        TriggerState = triggerState;
        return true;
    }

    #endregion Overriding DynamicTriggerable

    public int TriggerState
    {
        get { return triggerState; }
        set { triggerState = value; }
    }

    public int WaypointsCount
    {
        get { return Waypoints == null ? 0 : Waypoints.Length; }
    }

    public bool LiftMoving
    {
        get { return liftState == LiftState.Moving; }
    }

    public bool DoorOpen
    {
        get { return doorState == DoorState.Open; }
    }

    public bool DoorClosed
    {
        get { return doorState == DoorState.Closed; }
    }

    protected override void Awake()
    {
        base.Awake();

        // These parts are looked up every time, including while loading, because they are not
        // saved.
        liftDoor = FindChildRecursive("Door");
        _floorButtons = GetComponentsInChildren<GUIButtonNumbered>();
        _floorSelector = FindChildRecursive("FloorSelector");
        _floorSelectorHexa = _floorSelector.gameObject.GetComponent<FloorSelectorHexa>();

        if (this.IsBeingDeserialized())
        {
            // deserialization will do the initialization.
            return;
        }

        ActionEnabled = true;
        doorState = DoorState.Closed;
        desiredDoorState = DoorState.Closed;
        liftState = LiftState.Waiting;
    }

    private void Start()
    {
        // Handlers are attached even while loading, so a restored lift still responds to the
        // sensor and the buttons.
        sellerioSensor.TriggerEnter += SellerioSensorEnter;
        sellerioSensor.TriggerExit += SellerioSensorExit;
        _guiButtonObject.OnClicked += GUIButtonObjectClicked;
        _floorSelectorHexa.OnFloorSelected += FloorSelectorHexaOnFloorSelected;

        if (this.IsBeingDeserialized())
        {
            // deserialization will do the initialization.
            return;
        }

        // Picks the first waypoint within a squared distance of 0.1 (about 0.32 units) of the
        // lift. CurrentWaypoint stays -1 if none is that close.
        CurrentWaypoint = -1;
        for (int i = 0; i < WaypointsCount; ++i)
        {
            if ((CachedTransform.position - Waypoints[i].position).sqrMagnitude <= .1f)
            {
                CurrentWaypoint = i;
                break;
            }
        }

        HideFloorButtons();
    }

    void FloorSelectorHexaOnFloorSelected(object sender, FloorSelectedEventArgs e)
    {
        // Hides the selector, then treats the selected number as a waypoint index.
        HideFloorButtons();
        MoveToWaypoint(e.Number);
    }

    private void OnDestroy()
    {
        sellerioSensor.TriggerEnter -= SellerioSensorEnter;
        sellerioSensor.TriggerExit -= SellerioSensorExit;
        _guiButtonObject.OnClicked -= GUIButtonObjectClicked;
        _floorSelectorHexa.OnFloorSelected -= FloorSelectorHexaOnFloorSelected;
    }

    private void GUIButtonObjectClicked(object sender, EventArgs eventArgs)
    {
        if (!ActionEnabled)
            return;

        // The click is handed to the active Sellerio, which receives this lift as the target of
        // its action.
        if (Singleton<GameManager>.Instance.ActiveSellerio == null)
            return;

        Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
    }


    // called by UI button
    protected void FloorButtonClicked(object sender, EventArgs e)
    {
        GUIButtonNumbered floorButton = sender as GUIButtonNumbered;
        if (floorButton == null)
        {
            return;
        }

        // The button's ButtonNumber is used directly as the waypoint index.
        HideFloorButtons();
        MoveToWaypoint(floorButton.ButtonNumber);
    }

    protected void SellerioSensorEnter(TriggerHelper sender, Collider other)
    {
        if (IsSellerio(other))
        {
            OpenDoor();
        }
    }

    protected void SellerioSensorExit(TriggerHelper sender, Collider other)
    {
        if (IsSellerio(other))
        {
            CloseDoor();
        }
    }

    protected bool IsSellerio(Collider collider)
    {
        // Only colliders whose attached rigidbody carries a Sellerio count.
        Rigidbody rb = collider.attachedRigidbody;
        if (rb == null)
        {
            return false;
        }
        Sellerio sellerio = rb.GetComponent<Sellerio>();
        if (sellerio == null)
        {
            return false;
        }

        return true;
    }

    public void OpenDoor()
    {
        // Open requests are dropped during a trip, because Update keeps the door closed while
        // moving.
        if (liftState == LiftState.Moving)
        {
            // don't open or close the door while moving
            return;
        }

        desiredDoorState = DoorState.Open;
        audioLiftDoor.Play();
    }

    public void CloseDoor()
    {
        audioLiftDoor.Play();
        desiredDoorState = DoorState.Closed;
    }

    public void MoveToWaypoint(int wpIdx)
    {
        if (liftState == LiftState.Moving)
        {
            return;
        }

        // Picking the current waypoint fires ExitLift instead of starting a trip.
        if (CurrentWaypoint == wpIdx)
        {
            OnExitLift();

            // done, dude
            return;
        }

        OnMoveStarted();

        CurrentWaypoint = wpIdx;

        liftState = LiftState.Moving;
        moveStart = CachedTransform.position;
        moveTime = 0f;
        moveEnd = Waypoints[wpIdx].position;
        float distance = Vector3.Distance(moveStart, moveEnd);
        // For example, waypoints 12 units apart give a 2 s trip. moveTime only starts counting
        // once the door is shut.
        timeToMove = distance / MoveSpeed;
        if (audioLiftStart != null)
        {
            audioLiftStart.PlayDelayed(0.3f);
        }

    }

    protected void UpdateDoor()
    {
        // start closing or opening

        if (doorState == DoorState.Closed && desiredDoorState == DoorState.Open)
        {
            // A swing starts only from a resting Closed or Open state. A request that changes
            // mid-swing takes effect after the swing ends.
            doorState = DoorState.Opening;
            doorTime = 0f;
        }
        else if (doorState == DoorState.Open && desiredDoorState == DoorState.Closed)
        {
            doorState = DoorState.Closing;
            doorTime = 0f;
        }

        // closing or opening

        if (doorState == DoorState.Closing || doorState == DoorState.Opening)
        {
            doorTime += Time.deltaTime;

            float percent = doorTime / DoorOpenTime;
            if (percent >= 1f)
            {
                percent = 1f;
            }

            float angle;
            if (doorState == DoorState.Opening)
            {
                // The door turns about local Z from 0 to -180 degrees over 0.6 s.
                angle = Mathf.SmoothStep(0f, -180f, percent);
            }
            else
            {
                angle = Mathf.SmoothStep(-180f, 0f, percent);
            }
            Quaternion rot = Quaternion.Euler(0f, 0f, angle);

            liftDoor.localRotation = rot;

            if (percent >= 1f)
            {
                doorState = doorState == DoorState.Opening ? DoorState.Open : DoorState.Closed;
            }
        }
    }

    void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        UpdateDoor();

        if (liftState == LiftState.Waiting)
        {
            // no need to update further if we are not moving
            return;
        }

        // don't leave with the door open
        if (doorState == DoorState.Open)
        {
            // An open door is told to close here. The trip waits below until the door is fully
            // Closed, which takes at least DoorOpenTime.
            CloseDoor();
        }
        if (doorState != DoorState.Closed)
        {
            return;
        }

        moveTime += Time.deltaTime;

        float percent = moveTime / timeToMove;
        // woosh sound needs to fade off shortly before end
        if (timeToMove - moveTime < 0.8 && audioLiftStop != null && !audioLiftStop.isPlaying)
        {
            // The stop sound starts once less than 0.8 s of the trip remain, unless it is already
            // playing. The start sound is stopped once the trip time has passed.
            audioLiftStop.PlayDelayed(0f);
        }
        if (timeToMove - moveTime < 0f && audioLiftStart != null)
        {
            audioLiftStart.Stop();
        }
        if (percent >= 1f)
        {
            // MoveFinished handlers run before the final position is written below in this same
            // frame.
            percent = 1f;

            // done moving
            liftState = LiftState.Waiting;
            OnMoveFinished();
        }

        Vector3 pos = Vector3.Lerp(moveStart, moveEnd, Mathf.SmoothStep(0f, 1f, percent));
        CachedTransform.position = pos;
    }

    public void ShowFloorButtons()
    {
        _floorSelectorHexa.Show();
        // The buttons are refreshed right after showing, so they reflect the current floor.
        _floorSelectorHexa.UpdateButtons();
    }

    public void HideFloorButtons()
    {
        _floorSelectorHexa.Hide();
    }

    #region Animation

    IEnumerator EnableButtons()
    {
        if (_floorSelector != null)
        {
            Vector3 pos = _floorSelector.position;
            // Ten steps of 0.198 move the selector 1.98 units over about 0.25 s. DisableButtons
            // mirrors this downward.
            for (int i = 0; i < 10; i++)
            {
                pos.y += 0.198f;
                _floorSelector.position = pos;
                yield return new WaitForSeconds(0.025f);
            }
        }
    }

    IEnumerator DisableButtons()
    {
        if (_floorSelector != null)
        {
            Vector3 pos = _floorSelector.position;
            for (int i = 0; i < 10; i++)
            {
                pos.y -= 0.198f;
                _floorSelector.position = pos;
                yield return new WaitForSeconds(0.025f);
            }
        }
    }

    #endregion Animation

    protected void OnMoveStarted()
    {
        if (MoveStarted != null)
        {
            MoveStarted(this, EventArgs.Empty);
        }
    }

    protected void OnMoveFinished()
    {
        if (MoveFinished != null)
        {
            MoveFinished(this, EventArgs.Empty);
        }
    }

    protected void OnExitLift()
    {
        if (ExitLift != null)
        {
            ExitLift(this, EventArgs.Empty);
        }
    }
}
