/*
 * Plays a one-shot scripted sequence in which an enemy driller leaves its room, chases the player,
 * and falls with a collapsing bridge. DoTrigger starts the sequence, and Update then walks a state
 * machine one step at a time: each state waits on movement, rotation or a timer, then advances in
 * the same frame its condition is met. The state and the shared timer are serialized, so a saved
 * game resumes mid-sequence. The component keeps itself disabled whenever no sequence is running,
 * and it takes the player's control away at the start and hands it back once the driller has
 * fallen.
 */
using UnityEngine;

public class Ep1L03Driller : Triggerable
{
    [SerializeField]
    private Driller driller;
    [SerializeField]
    private EnemyDoor drillerDoor;
    [SerializeField]
    private Transform fallingBridge;

    // Audio
    public AudioSource BridgeOverloadAudio;
    public AudioSource DrillerFallAudio;
    public AudioSource DrillerDeathAudio;

    /// <summary>
    /// The state used in the Update method
    /// </summary>
    [SerializeThis]
    private DrillerState state;

    /// <summary>
    /// Time used bewteen state
    /// </summary>
    [SerializeThis]
    private float time;

    [SerializeField]
    private float WaitBeforeDrill = 1.0f;
    [SerializeField]
    private float WaitBeforeRun = 2.0f;
    [SerializeField]
    private float stopDrillerTime = 1.0f;
    [SerializeField]
    private float bridgeOverloadTime = 0.2f;
    [SerializeField]
    private float bridgeOverloadAngle = 16.0f;
    [SerializeField]
    private float bridgeHoldTime = 0.6f;
    [SerializeField]
    private float bridgeFallTime = 0.4f;
    [SerializeField]
    private float watchingDrillerTime = 3f;

    /// <summary>
    /// This field is saved alongside enabled, because OnDeserialized uses it to restore whether
    /// Update runs.
    /// </summary>
    [SerializeThis]
    protected bool componentEnabled = true;
    /// <summary>
    /// The setter also flips MonoBehaviour.enabled, so Update runs only while the sequence is
    /// active.
    /// </summary>
    protected bool ComponentEnabled
    {
        get { return componentEnabled; }
        set
        {
            componentEnabled = value;
            enabled = value;
        }
    }

    // Use this for initialization
    private void Start()
    {
        // On a fresh start the component switches off until triggered, but on a load it keeps the
        // saved value.
        if(this.IsBeingDeserialized()) return;

        ComponentEnabled = false;
    }

    private void OnDeserialized()
    {
        enabled = componentEnabled;
    }

    /// <summary>
    /// The trigger state is ignored, so every trigger restarts the sequence from OpeningDoor.
    /// </summary>
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        drillerDoor.Open();
        state = DrillerState.OpeningDoor;
        ComponentEnabled = true;

        Sellerio activeSellerio = GameManager.Instance.ActiveSellerio;
        // The player is sent toward (-11, 2, 0), loses stealth, and loses all control until the
        // DrillerFalling step gives it back.
        activeSellerio.CurrentState.Clicked(new Vector3(-11.0f, 2.0f, 0.0f));
        activeSellerio.StealthMode = false;
        activeSellerio.Controllable = Sellerio.ControlFlags.None;

        GameManager.Instance.FocusCamera(driller, float.MaxValue, 8f);

        return true;
    }

    private enum DrillerState
    {
        OpeningDoor,
        GettingOut,
        Rotating,
        WaitingWithLights,
        WaitingForDrilling,
        ChasingSellerio,
        BridgeOverload,
        BridgeHolds,
        BridgeFalling,
        DrillerFalling,
        WatchingDriller
    }

    // Update is called once per frame
    private void Update()
    {
        // While a level is loading, the restored state and timer are left untouched.
        if(LevelSerializer.IsDeserializing)
            return;

        Sellerio activeSellerio = GameManager.Instance.ActiveSellerio;

        switch (state)
        {
            case DrillerState.OpeningDoor:
                // Each case returns early until its wait condition is met, then sets up the next
                // state and leaves the switch.
                if (!drillerDoor.IsOpen)
                    return;

                // Setting Z to 0 moves the driller straight out along Z onto the play plane while
                // X and Y stay fixed.
                driller.MoveTo(driller.CachedTransform.position.SetZ(0.0f));
                state = DrillerState.GettingOut;
                break;
            case DrillerState.GettingOut:
                if (driller.Moving)
                    return;
                activeSellerio.Rotation.RotateTo(270f, RotationType.Through180);
                driller.Rotation.RotateTo(0f, RotationType.ShortestPath);
                state = DrillerState.Rotating;
                break;
            case DrillerState.Rotating:
                if (driller.Rotation.Rotating || activeSellerio.Rotation.Rotating)
                    return;
                driller.LightsEnabled = true;
                // The single time field is reset at every timed transition, so each timed state
                // measures only its own duration.
                time = 0.0f;
                state = DrillerState.WaitingWithLights;
                break;
            case DrillerState.WaitingWithLights:
                time += Time.deltaTime;
                if (time < WaitBeforeDrill)
                    return;
                driller.StartDrilling();
                time = 0.0f;
                state = DrillerState.WaitingForDrilling;
                break;
            case DrillerState.WaitingForDrilling:
                time += Time.deltaTime;
                if (time < WaitBeforeRun)
                    return;

                // Jumping is the only control the player keeps during the chase, and the scripted
                // run toward (54, 2, 0) ignores obstacles.
                activeSellerio.Controllable = Sellerio.ControlFlags.Jumping;
                activeSellerio.DragMode = Sellerio.SellerioDragMode.Jumping;
                activeSellerio.ChangeState(activeSellerio.GetState<SellerioMove>());
                activeSellerio.Movement.StopOnObstacle = false;
                activeSellerio.Movement.MoveTo(new Vector3(54f, 2f, 0f), RotationType.Through180, true);

                GameManager.Instance.UnfocusCamera();
                // The driller's target at X 50 stops it short of the player's X 54.
                driller.MoveTo(new Vector3(50f, 2f));
                state = DrillerState.ChasingSellerio;
                break;
            case DrillerState.ChasingSellerio:
                // The player is turned back to face 270 degrees each frame it is stopped, and once
                // more when the driller arrives.
                if (activeSellerio.Movement.State == MovementState.Stopped)
                    activeSellerio.Rotation.RotateTo(270.0f, RotationType.Through180);
                if (driller.Moving) return;
                activeSellerio.Rotation.RotateTo(270.0f, RotationType.Through180);
                driller.CachedRigidbody.useGravity = true;
                // Assigning the constraints replaces the earlier ones, so only Z position stays
                // frozen and gravity can pull the driller off the bridge.
                driller.CachedRigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
                DynamicPathFinderObject obj = fallingBridge.GetComponentInParent<DynamicPathFinderObject>();
                // The bridge's path-finding object is turned off before the bridge starts to tip.
                obj.IsActive = false;
                time = 0.0f;
                state = DrillerState.BridgeOverload;
                break;
            case DrillerState.BridgeOverload:
                time += Time.deltaTime;
                // Lerp clamps its factor, so the tilt goes from -90 to -74 degrees over 0.2 s with
                // the defaults, and is at -82 after 0.1 s.
                float overloadAngle = Mathf.Lerp(-90.0f, -90.0f + bridgeOverloadAngle, time / bridgeOverloadTime);
                fallingBridge.localEulerAngles = fallingBridge.localEulerAngles.SetX(overloadAngle);
                if (time < bridgeOverloadTime)
                    return;
                time = 0.0f;
                state = DrillerState.BridgeHolds;

                // The overload sound starts only once the tilt is complete, when the bridge begins
                // to hold.
                if (BridgeOverloadAudio != null)
                    BridgeOverloadAudio.Play();
                break;
            case DrillerState.BridgeHolds:
                time += Time.deltaTime;
                if (time < bridgeHoldTime)
                    return;
                time = 0.0f;
                state = DrillerState.BridgeFalling;
                break;
            case DrillerState.BridgeFalling:
                time += Time.deltaTime;
                // This continues from the overload angle down to 0; with the defaults it goes from
                // -74 to 0 over 0.4 s, then is snapped to exactly 0.
                float fallAngle = Mathf.Lerp(-90.0f + bridgeOverloadAngle, 0.0f, time / bridgeFallTime);
                fallingBridge.localEulerAngles = fallingBridge.localEulerAngles.SetX(fallAngle);
                if (time < bridgeFallTime)
                    return;
                fallingBridge.localEulerAngles = fallingBridge.localEulerAngles.SetX(0.0f);
                // The torque is given as -60 degrees converted to radians and applied as an
                // instant change in angular velocity, which tips the now unconstrained driller.
                driller.CachedRigidbody.AddTorque(-60.0f * Mathf.Deg2Rad, 0.0f, 0.0f, ForceMode.VelocityChange);
                time = 0.0f;
                state = DrillerState.DrillerFalling;

                // The fall and death sounds, and the stopping of the driller's own audio here,
                // happen only when both clips are assigned.
                if (DrillerFallAudio != null && DrillerDeathAudio != null)
                {
                    DrillerFallAudio.Play();
                    DrillerDeathAudio.Play();
                    driller.DrillerRunninAudio.Stop();
                    driller.DrillerDrillingAudio.Stop();
                }
                break;
            case DrillerState.DrillerFalling:
                // The driller's running and drilling sounds are stopped again every frame of this
                // state, whatever was done above.
                driller.DrillerRunninAudio.Stop();
                driller.DrillerDrillingAudio.Stop();
                time += Time.deltaTime;
                // This waits stopDrillerTime minus bridgeFallTime, which is 1.0 - 0.4 = 0.6 s with
                // the defaults.
                if (time < stopDrillerTime - bridgeFallTime)
                    return;
                activeSellerio.Controllable = Sellerio.ControlFlags.All;
                activeSellerio.DragMode = Sellerio.SellerioDragMode.Stealth;
                activeSellerio.Movement.StopOnObstacle = true;
                driller.StopDrilling();
                driller.LightsEnabled = false;
                // Drag and angular drag of 1 slow the falling driller's motion and spin.
                driller.CachedRigidbody.drag = 1.0f;
                driller.CachedRigidbody.angularDrag = 1.0f;
                time = 0.0f;
                state = DrillerState.WatchingDriller;
                break;
            case DrillerState.WatchingDriller:
                time += Time.deltaTime;
                if (time < watchingDrillerTime)
                    return;
                GameManager.Instance.UnfocusCamera();
                // Switching the component off ends the sequence, and the state stays at
                // WatchingDriller.
                ComponentEnabled = false;
                break;
        }
    }
}
