/*
 * Swings a child named "Door" about its local z axis between 0 and OpenRotation degrees, using a
 * four-state machine. Triggers and the Open/Close calls start swings through StartTransition.
 * Update moves openState between 0 and 1 over OpenTime and applies the angle; an auto-return door
 * that reaches its opposite state swings back after ReturnTime. A TriggerHelper under the door
 * keeps a list of rigidbodies inside its volume, and mid-swing those bodies are stopped or knocked
 * into ragdoll. SerializeThis fields persist through save and load, and Awake and Start skip their
 * setup while loading, with OnDeserialized reapplying the angle.
 */
using System.Collections.Generic;
using UnityEngine;

public class VentDoor : Triggerable, IDoor
{
    protected enum VentDoorState
    {
        Closed,
        Opening,
        Open,
        Closing
    }

    protected enum VentDoorType
    {
        TwoState,
        AutoReturn
    }

    /// <summary>
    /// Chosen in Start: AutoReturn when ReturnTime &gt; 0, otherwise TwoState.
    /// </summary>
    [SerializeThis]
    protected VentDoorType type;

    /// <summary>
    /// Opening and Closing are the only states in which Update changes openState.
    /// </summary>
    [SerializeThis]
    protected VentDoorState state;

    /// <summary>
    /// Seconds an auto-return door has spent in its opposite state; reset to 0 each time a swing
    /// finishes.
    /// </summary>
    [SerializeThis]
    protected float time;

    /// <summary>
    /// Swing progress from 0 (closed) to 1 (open), clamped; UpdateOpening maps it to an angle.
    /// </summary>
    [SerializeThis]
    protected float openState;

    /// <summary>
    /// Open calls not yet matched by Close, floored at 0; Close only swings the door shut when this
    /// reaches 0.
    /// </summary>
    [SerializeThis]
    protected int openCounter;

    public float OpenTime = 0.5f;

    public float OpenRotation = 135;

    public float ReturnTime;

    public float PushForce = 10;

    public bool DefaultOpen;

    protected Transform door;

    protected DynamicPathFinderObject pathFinderObject;

    /// <summary>
    /// Resting state chosen by DefaultOpen; opositeState is the other resting state.
    /// </summary>
    [SerializeThis]
    protected VentDoorState defaultState;

    [SerializeThis]
    protected VentDoorState opositeState;

    /// <summary>
    /// Rigidbodies currently inside the door's trigger, each listed at most once; Update skips null
    /// entries.
    /// </summary>
    [SerializeThis]
    protected List<Rigidbody> _collisions;

    [SerializeThis]
    private TriggerHelper _trigger;

    public bool IsOpen
    {
        get { return state == VentDoorState.Open; }
    }

    public bool IsClosed
    {
        get { return state == VentDoorState.Closed; }
    }

    public bool IsOpening
    {
        get { return state == VentDoorState.Opening; }
    }

    public bool IsClosing
    {
        get { return state == VentDoorState.Closing; }
    }

    public AudioSource VentDoorAudioSource;

    protected override void Awake()
    {
        base.Awake();
        // Awake needs a child named "Door" with a TriggerHelper somewhere under it, because both
        // lookups are used at once.
        door = FindChildRecursive(CachedTransform, "Door");
        pathFinderObject = GetComponent<DynamicPathFinderObject>();

        _collisions = new List<Rigidbody>();

        _trigger = door.GetComponentInChildren<TriggerHelper>();
        _trigger.TriggerEnter += TriggerOnTriggerEnter;
        _trigger.TriggerExit += TriggerOnTriggerExit;


        if (this.IsBeingDeserialized())
        {
            //Making sure nothing is executed when the game is being deserialized.
            return;
        }

        // Outside of loading, the trigger starts enabled and its state is 1 for a default-open
        // door, 0 otherwise.
        TriggerEnabled = true;
        TriggerState = DefaultOpen ? 1 : 0;
    }

    /// <summary>
    /// Only affects the door type if called before Start, where ReturnTime picks AutoReturn or
    /// TwoState.
    /// </summary>
    public void Initialize(float time)
    {
        ReturnTime = time;
    }

    private void TriggerOnTriggerExit(TriggerHelper sender, Collider other)
    {
        if (_collisions.Contains(other.attachedRigidbody))
        {
            _collisions.Remove(other.attachedRigidbody);
        }
    }

    private void TriggerOnTriggerEnter(TriggerHelper sender, Collider other)
    {
        if (!_collisions.Contains(other.attachedRigidbody))
        {
            _collisions.Add(other.attachedRigidbody);
        }
    }

    private void Start()
    {
        if (this.IsBeingDeserialized())
        {
            return;
        }


        if (ReturnTime > 0)
        {
            type = VentDoorType.AutoReturn;
        }
        else
        {
            type = VentDoorType.TwoState;
        }

        state = VentDoorState.Closed;

        // A default-open door starts fully open with openState 1, and its pathfinder object is
        // inactive, matching what StartTransition sets while opening.
        if (DefaultOpen)
        {
            if (pathFinderObject != null)
            {
                pathFinderObject.IsActive = false;
            }
            state = VentDoorState.Open;
            door.localRotation = Quaternion.Euler(new Vector3(0, 0, OpenRotation));
            openState = 1;
        }

        defaultState = DefaultOpen ? VentDoorState.Open : VentDoorState.Closed;
        opositeState = DefaultOpen ? VentDoorState.Closed : VentDoorState.Open;
    }

    private void OnDeserialized()
    {
        UpdateOpening();
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        // Resting states need no work: the default state, or the opposite state of a two-state
        // door; an auto-return door in its opposite state goes on to the countdown below.
        if (state == defaultState || (state == opositeState && type == VentDoorType.TwoState))
        {
            return;
        }

        if (state == VentDoorState.Opening || state == VentDoorState.Closing)
        {
            // Example: OpenTime 0.5 at 60 fps gives about 0.033 per frame, so a full swing takes
            // 30 frames.
            float stateChange = Time.deltaTime / OpenTime;
            if (state == VentDoorState.Opening)
            {
                openState += stateChange;
            }
            else
            {
                openState -= stateChange;
            }
            openState = Mathf.Clamp01(openState);

            UpdateOpening();

            // The trigger is re-enabled only in a resting state; an auto-return door reaching its
            // opposite state keeps it disabled until it has swung back.
            if (openState <= 0 || openState >= 1)
            {
                time = 0;
                state = state == VentDoorState.Closing ? VentDoorState.Closed : VentDoorState.Open;
                if ((state == defaultState) || (state == opositeState && type == VentDoorType.TwoState))
                {
                    TriggerEnabled = true;
                }
            }
        }
        else if (state == opositeState && type == VentDoorType.AutoReturn)
        {
            time += Time.deltaTime;
            if (time >= ReturnTime)
            {
                StartTransition();
            }
        }

        // Bodies are affected only in mid-swing; a door resting at 0 or 1, or counting down, is
        // outside this range.
        if (openState > 0.1 && openState < 0.9)
        {
            for (int i = 0; i < _collisions.Count; i++)
            {
                if (_collisions[i] == null)
                {
                    continue;
                }

                Catcher catcher = _collisions[i].GetComponent<Catcher>();
                if (catcher != null)
                {
                    catcher.Movement.Stop();
                }

                RagdollSwitcher ragdoll = _collisions[i].GetComponent<RagdollSwitcher>();

                if (ragdoll == null)
                {
                    continue;
                }

                // The switch to ragdoll happens once per body, so the impulse is applied only on
                // that frame.
                if (ragdoll.Ragdoll == false)
                {
                    ragdoll.Ragdoll = true;

                    Rigidbody[] bodies = ragdoll.RagdollModel.GetComponentsInChildren<Rigidbody>();
                    // The push runs along this object's local x axis, with its sign taken from
                    // OpenRotation, and is converted to world space by TransformVector, which also
                    // applies the object's scale.
                    Vector3 force = CachedTransform.TransformVector(new Vector3(OpenRotation > 0 ? 1 : -1, 0, 0)) * PushForce;
                    for (int j = 0; j < bodies.Length; j++)
                    {
                        bodies[j].AddForce(force.x, force.y, force.z, ForceMode.Impulse);
                    }
                }
            }
        }
    }

    protected virtual void UpdateOpening()
    {
        // SmoothStep eases the motion: with OpenRotation 135, an openState of 0.5 gives 67.5
        // degrees and 0.25 gives about 21 degrees.
        door.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.SmoothStep(0, OpenRotation, openState)));
    }

    /// <summary>
    /// Reverses direction even in mid-swing, continuing from the current openState; the pathfinder
    /// object stays active while closing and closed, and inactive while opening and open.
    /// </summary>
    protected void StartTransition()
    {
        if (state == VentDoorState.Opening || state == VentDoorState.Open)
        {
            state = VentDoorState.Closing;
        }
        else
        {
            state = VentDoorState.Opening;
        }
        if (VentDoorAudioSource != null)
        {
            VentDoorAudioSource.Stop();
            VentDoorAudioSource.Play();
        }
        if (pathFinderObject != null)
        {
            pathFinderObject.IsActive = state == VentDoorState.Closing;
        }
    }

    /// <summary>
    /// Trigger state 1 only opens a two-state door that is closed or closing. Any other state
    /// toggles a door resting where it may leave, and disables the trigger until the swing ends.
    /// </summary>
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        if (triggerState == 1)
        {
            //Prevent reopening if it's autoreturn one.
            if (type != VentDoorType.TwoState)
            {
                return false;
            }

            if (state == VentDoorState.Closing || state == VentDoorState.Closed)
            {
                TriggerEnabled = false;
                StartTransition();
                return true;
            }
            
            return false;
        }

        if (state == defaultState || (state == opositeState && type == VentDoorType.TwoState))
        {
            TriggerEnabled = false;
            StartTransition();
            return true;
        }
        return false;
    }

    public bool Open()
    {
        openCounter++;

        if (state == VentDoorState.Closing || state == VentDoorState.Closed)
        {
            TriggerEnabled = false;
            StartTransition();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: Open, Open, Close leaves the counter at 1, so the door stays open until a second
    /// Close.
    /// </summary>
    public bool Close()
    {
        openCounter--;
        if (openCounter < 0)
        {
            openCounter = 0;
        }

        if (openCounter == 0)
        {
            if (state == VentDoorState.Opening || state == VentDoorState.Open)
            {
                TriggerEnabled = false;
                StartTransition();
                return true;
            }
        }

        return false;
    }
}
