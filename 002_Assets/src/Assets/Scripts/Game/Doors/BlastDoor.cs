using UnityEngine;

/// <summary>
/// Game object for blast doors and doors with timeout like door with keycard access.
/// </summary>
public class BlastDoor : Triggerable, IDoor {

    /// <summary>
    /// Local Z offset of the door child when fully open; openState 1 maps to this value.
    /// </summary>
    protected const float OpenPosition = 1.48f;

    /// <summary>
    /// Defines type for door.
    /// TwoState - can be moved between two states only. This state change is trigger controlled.
    /// AutoReturn - door has a timeout. After time is up, door returns to default position. This type is for doors
    ///              with keycard access.
    /// </summary>
    [SerializeThis]
    protected BlastDoorType type;
    protected enum BlastDoorType
    {
        TwoState,
        AutoReturn,
    }

    /// <summary>
    /// Defines door's state. Variable is used to track door's activity.
    /// </summary>
    [SerializeThis]
    protected BlastDoorState state;
    protected enum BlastDoorState
    {
        Closed,
        Opening,
        Open,
        Closing,
    }

    /// <summary>
    /// Defines how long doors stay open.
    /// Used only for type AutoReturn.
    /// </summary>
    public float ReturnTime;

    /// <summary>
    /// Defines how long door need to open/close.
    /// </summary>
    public float OpenTime = 0.5f;

    /// <summary>
    /// Time elapsed in AutoReturn opened state.
    /// </summary>
    [SerializeThis]
    protected float time;
    
    [SerializeThis]
    protected float openState;

    /// <summary>
    /// Indicates that default state of door is initialized to open state.
    /// </summary>
    public bool DefaultOpen;
    
    [SerializeThis]
    protected int openCounter;

    protected Transform door;
    protected DynamicPathFinderObject pathFinderObject;
    public AudioSource BlastDoorAudioSource;

    [SerializeThis] 
    protected BlastDoorState defaultState;
    [SerializeThis] 
    protected BlastDoorState opositeState;

    public bool IsOpen { get { return state == BlastDoorState.Open; } }
    public bool IsClosed { get { return state == BlastDoorState.Closed; } }
    public bool IsOpening { get { return state == BlastDoorState.Opening; } }
    public bool IsClosing { get { return state == BlastDoorState.Closing; } }

    protected override void Awake()
    {
        base.Awake();

        door = FindChildRecursive(CachedTransform, "Door");
        pathFinderObject = GetComponent<DynamicPathFinderObject>();

        // After a load the saved trigger state is restored, so the defaults here must not
        // overwrite it.
        if (this.IsBeingDeserialized())
            return;

        TriggerEnabled = true;
        TriggerState = DefaultOpen ? 1 : 0;
    }

    public void Initialize(float time)
    {
        ReturnTime = time;
    }

    // Use this for initialization
	void Start () {

        // The saved type, state and openState are kept after a load; OnDeserialized repositions
        // the door instead.
        if (this.IsBeingDeserialized())
            return;

        // A ReturnTime of zero or below makes a TwoState door.
        if (ReturnTime > 0) 
            type = BlastDoorType.AutoReturn;
        else type = BlastDoorType.TwoState;

        state = BlastDoorState.Closed;

        if (DefaultOpen)
        {
            if (pathFinderObject != null)
                pathFinderObject.IsActive = false;

            state = BlastDoorState.Open;
            door.localPosition = new Vector3(0, 0, OpenPosition);
            openState = 1f;
        }

        defaultState = DefaultOpen ? BlastDoorState.Open : BlastDoorState.Closed;
        opositeState = DefaultOpen ? BlastDoorState.Closed : BlastDoorState.Open;
	}

    /// <summary>
    /// After a load, moves the door to match the restored openState.
    /// </summary>
    private void OnDeserialized() { UpdateOpening(); }
	
	// Update is called once per frame
	void Update () {

        if (LevelSerializer.IsDeserializing)
            return;

        // A door at rest in its default state stays put. At the opposite state only an AutoReturn
        // door keeps updating, to count down its timer.
        if (state == defaultState || (state == opositeState && type == BlastDoorType.TwoState))
            return;

        if (state == BlastDoorState.Opening || state == BlastDoorState.Closing)
        {
            // Fraction of the full travel for this frame, e.g. 0.02 s / 0.5 s = 0.04, so 25 such
            // frames for a full move.
            var delta = Time.deltaTime / OpenTime;

            if (state == BlastDoorState.Opening)
                openState += delta;
            else openState -= delta;

            openState = Mathf.Clamp01(openState);
            UpdateOpening();
            

            // Resets the timer so AutoReturn counts ReturnTime from the moment the door arrives.
            if (openState <= 0 || openState >= 1) 
            {
                time = 0;
                state = state == BlastDoorState.Closing ? BlastDoorState.Closed : BlastDoorState.Open;

                // The trigger is re-enabled only at rest. An AutoReturn door at its opposite state
                // keeps it disabled until it has returned.
                if(state == defaultState || (state == opositeState && type == BlastDoorType.TwoState))
                    TriggerEnabled = true;
            }
        }
        else if (state == opositeState && type == BlastDoorType.AutoReturn)
        {
            time += Time.deltaTime;
            if (time >= ReturnTime)  StartTransition();
        }       
	}
    
    protected virtual void UpdateOpening()
    {
        // Eases the motion, e.g. openState 0.5 gives 0.74.
        door.localPosition = new Vector3(0, 0, Mathf.SmoothStep(0, OpenPosition, openState));
    }

    protected void StartTransition()
    {
        if (state == BlastDoorState.Opening || state == BlastDoorState.Open)
        {
            state = BlastDoorState.Closing;
        }
        else
        {
            state = BlastDoorState.Opening;
        }
                           
        if(BlastDoorAudioSource != null)
        {
            BlastDoorAudioSource.Stop();
            BlastDoorAudioSource.Play();
        }

        // The obstacle is active only while closing, and it stays so once closed. Opening clears
        // it at once.
        if (pathFinderObject != null)
            pathFinderObject.IsActive = state == BlastDoorState.Closing;
    }

    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        // State 1 only opens TwoState doors that are closed or closing. Any other value toggles a
        // door at rest.
        if (triggerState == 1)
        {
            if (type != BlastDoorType.TwoState)
                return false;

            if (state == BlastDoorState.Closing || state == BlastDoorState.Closed)
            {                
                TriggerEnabled = false;
                StartTransition();
                return true;
            }
        }
        else
        {
            if (state == defaultState || (state == opositeState && type == BlastDoorType.TwoState))
            {
                TriggerEnabled = false;
                StartTransition();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Every call counts, even on an open door. Close starts closing only when the count drops back
    /// to zero.
    /// </summary>
    public bool Open() 
    {
        openCounter++;
        if (state == BlastDoorState.Closing || state == BlastDoorState.Closed)
        {
            TriggerEnabled = false;
            StartTransition();
            return true;
        }
        return false;        
    }

    public bool Close() 
    {
        openCounter--;
        // Keeps extra Close calls from pushing the count below zero.
        if (openCounter < 0) openCounter = 0;

        if (openCounter == 0)
        {
            if (state == BlastDoorState.Opening || state == BlastDoorState.Open)
            {
                TriggerEnabled = false;
                StartTransition();
                return true;
            }
        }
        return false;
    }
}
