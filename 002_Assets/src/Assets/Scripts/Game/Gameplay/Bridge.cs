/*
 * Animates a bridge built from child BridgePiece objects between a lowered (Down) and a raised
 * (Up) pose. DoTrigger or an alarm calls StartTransition, which gives each piece a start offset
 * according to BuildType and may pick faulty pieces. Update then advances a shared timer and
 * rotates the pieces. When the timer reaches totalTime it settles the state and, depending on
 * Type, either waits for the next trigger or counts hold time before starting another transition.
 * Controlled dumpsters are opened or closed around these phases, and OnDeserialized rebuilds piece
 * poses from the saved fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Bridge : Triggerable
{
    public enum BridgeType
    {
        TwoState,
        AutoReturn,
        Switching,
    }

    public enum BridgeInitialState
    {
        Raised,
        Lowered,
    }

    public enum BridgeBuildType
    {
        AtOnce,
        Linear,
        Random,
    }

    /// <summary>
    /// Seconds each piece takes to rotate. totalTime is the latest piece start plus this value.
    /// </summary>
    private const float OnePieceTime = 0.35f;
    /// <summary>
    /// In a Linear build, piece i starts i * 0.05 s after the transition begins.
    /// </summary>
    private const float LinearDelayTime = 0.05f;
    private const float RandomMaxDelayTime = 0.25f;

    /// <summary>
    /// Down and Up are resting states. The other two mark a transition in progress, and DoTrigger
    /// refuses to act during them.
    /// </summary>
    private enum BridgeState
    {
        Down,
        DownToUp,
        Up,
        UpToDown,
    }

    public AudioSource BridgeAudio;

    [SerializeThis]
    public BridgeType Type;

    [SerializeThis]
    private BridgeState state;

    [SerializeThis]
    public bool DelayedSwitching = false;

    [SerializeThis]
    public BridgeInitialState InitialState = BridgeInitialState.Lowered;

    [SerializeThis]
    public BridgeBuildType BuildType;

    [SerializeThis]
    public float UpTime;

    [SerializeThis]
    private bool firstDown = true;

    [SerializeThis]
    public float FirstDownTime = 0f;

    [SerializeThis]
    public float DownTime;

    /// <summary>
    /// Seconds since the current transition or hold began. StartTransition resets it, and any
    /// overshoot past totalTime carries into the following hold.
    /// </summary>
    [SerializeThis]
    private float time;

    private List<BridgePiece> pieces;

    [SerializeField]
    private TrashDumpster[] controlledDumpsters;

    /// <summary>
    /// Pieces that may get stuck. FaultProbabilities is read at the same index, so the two lists
    /// must stay parallel.
    /// </summary>
    [SerializeThis]
    public List<BridgePiece> FaultyPieces;

    [SerializeThis]
    public int MaxFaultedPieces = Int32.MaxValue;

    /// <summary>
    /// Indices into pieces for pieces left at the initial pose this cycle. The list is cleared when
    /// the bridge returns to its initial state.
    /// </summary>
    [SerializeThis]
    private List<int> faultedPieces;

    [SerializeThis]
    public List<float> FaultProbabilities;

    /// <summary>
    /// When set, an intruder alarm lowers the bridge, and a cancel raises it again if it was raised
    /// or rising before the alarm.
    /// </summary>
    public bool DownOnAlarm = false;
    [SerializeThis]
    private bool alarmDown = false;
    [SerializeThis]
    private BridgeState preAlarmState;

    [SerializeThis]
    private float totalTime;

    /// <summary>
    /// Per-piece start offsets written by StartTransition, allocated on the first transition with
    /// one entry per piece.
    /// </summary>
    [SerializeThis]
    private float[] startTimes = null;
    
    /// <summary>
    /// Restores piece poses after loading. During an alarm, pieces are placed either mid-lowering
    /// from their offsets or at the lowered end pose. Otherwise faulted pieces sit at the initial
    /// pose and the rest follow the saved state and timer.
    /// </summary>
    private void OnDeserialized()
    {
        if (alarmDown)
        {
            for (int i = 0; i < pieces.Count; ++i)
            {
                if (state == BridgeState.UpToDown)
                {
                    pieces[i].UpdateRotation(time, startTimes[i], OnePieceTime, false);
                }
                else
                {
                    // end up state
                    pieces[i].UpdateRotation(1f, 0f, 1f, false);
                }
            }
            return;
        }

        for (int i = 0; i < pieces.Count; ++i)
        {
            bool isFaulted = faultedPieces.Contains(i);
            if (isFaulted)
            {
                // Percent 0 holds a faulted piece at the initial pose: angle 0 for Lowered, -90
                // for Raised.
                pieces[i].UpdateRotation(0f, 0f, 1f, InitialState == BridgeInitialState.Lowered);
            }
            else 
            {
                if (state == BridgeState.DownToUp || state == BridgeState.UpToDown)
                {
                    pieces[i].UpdateRotation(time, startTimes[i], OnePieceTime, state == BridgeState.DownToUp);
                }
                else
                {
                    // Percent 1 gives the end pose: -90 when Up, 0 when Down.
                    pieces[i].UpdateRotation(1f, 0f, 1f, state == BridgeState.Up);
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        TriggerEnabled = true;

        // Pieces are collected even while loading, because OnDeserialized indexes into this list.
        BridgePiece[] bridgePieces = GetComponentsInChildren<BridgePiece>();
        pieces = new List<BridgePiece>(bridgePieces);

        if (this.IsBeingDeserialized())
        {
            // deserialization will do the initialization.
            return;
        }

        // On a fresh start the resting state follows InitialState and no piece is faulted.
        state = InitialState == BridgeInitialState.Raised ? BridgeState.Up : BridgeState.Down;
        faultedPieces = new List<int>();
        alarmDown = false;
    }

    private void OnDestroy()
    {
        EventManager.Unregister<IntruderFoundAlarmEvent>(IntruderFound);
        EventManager.Unregister<CancelAlarmEvent>(CancelAlarm);
    }

    private void Start()
    {
        // Registered even while loading, so a restored bridge still reacts to alarms.
        EventManager.Register<IntruderFoundAlarmEvent>(IntruderFound);
        EventManager.Register<CancelAlarmEvent>(CancelAlarm);

        if (this.IsBeingDeserialized())
        {
            // deserialization will do the initialization.
            return;
        }

        // Snaps pieces to the resting pose. Percent 1 with downToUp true gives -90 (raised); with
        // false it gives 0 (lowered).
        if (InitialState == BridgeInitialState.Raised)
        {
            for (int i = 0; i < pieces.Count; ++i)
            {
                if (faultedPieces.Contains(i))
                {
                    pieces[i].UpdateRotation(1f, 0f, 1f, false);
                }
                else
                {
                    pieces[i].UpdateRotation(1f, 0f, 1f, true);
                }
            }
        }
        else if (InitialState == BridgeInitialState.Lowered)
        {
            for (int i = 0; i < pieces.Count; ++i)
            {
                if (faultedPieces.Contains(i))
                {
                    pieces[i].UpdateRotation(1f, 0f, 1f, true);
                }
                else
                {
                    pieces[i].UpdateRotation(1f, 0f, 1f, false);
                }
            }
        }
        else
        {
            //open the dumpsters since the bridge is open
            if (controlledDumpsters != null && controlledDumpsters.Length > 0)
            {
                for (int i = 0; i < controlledDumpsters.Length; ++i)
                {
                    controlledDumpsters[i].BridgeOpen = true;
                }
            }
        }
    }

    /// <summary>
    /// Configures a bridge built in code. A positive time makes it AutoReturn with equal up and
    /// down holds; zero or negative makes it TwoState. It always starts Down. buildType is cast
    /// straight to BridgeBuildType: 0 AtOnce, 1 Linear, 2 Random.
    /// </summary>
    public void Initialize(int buildType, float time)
    {
        BuildType = (BridgeBuildType)buildType;
        if (time > 0)
        {
            Type = BridgeType.AutoReturn;
            UpTime = DownTime = time;
        }
        else
        {
            Type = BridgeType.TwoState;
            UpTime = DownTime = time;
        }
        state = BridgeState.Down;
    }

    public void AddBridgePiece(BridgePiece piece)
    {
        // Reparents the piece so it moves with the bridge. The list order is the one used for
        // start offsets and faultedPieces indices.
        piece.CachedTransform.parent = CachedTransform;
        pieces.Add(piece);
    }

    private void IntruderFound(AlarmEvent data)
    {
        if (!DownOnAlarm)
            return;

        // Ignores repeat alarms while already lowered, so preAlarmState keeps the state from
        // before the first alarm.
        if (alarmDown)
            return;

        alarmDown = true;
        preAlarmState = state;

        // Setting Up makes StartTransition choose UpToDown even if the bridge was mid-rise. A Down
        // or already lowering bridge is left as is.
        if (state == BridgeState.Up || state == BridgeState.DownToUp)
        {
            state = BridgeState.Up;
            StartTransition();
        }
    }

    private void CancelAlarm(AlarmEvent data)
    {
        if (!DownOnAlarm)
            return;

        if (!alarmDown)
            return;

        alarmDown = false;

        // Only a bridge that was raised or rising is restored. Setting Down first makes
        // StartTransition choose DownToUp.
        if (preAlarmState == BridgeState.Up || preAlarmState == BridgeState.DownToUp)
        {
            state = BridgeState.Down;
            StartTransition();
        }
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        // stop updating if the bridge it's down or up and it's non-returnable
        if ( (Type == BridgeType.Switching) == false &&
             ((state == BridgeState.Down) ||
              (state == BridgeState.Up && Type == BridgeType.TwoState)) )
        {
            return;
        }

        // Past the early return, the bridge is transitioning, is an AutoReturn bridge holding Up,
        // or is a Switching bridge, which counts time in every state.
        time += Time.deltaTime;

        // While the alarm holds the bridge down, only the lowering animation runs, and faulted
        // pieces move with the rest.
        if (alarmDown)
        {
            if (state == BridgeState.UpToDown)
            {
                for (int i = 0; i < pieces.Count; ++i)
                {
                    pieces[i].UpdateRotation(time, startTimes[i], OnePieceTime, false);

                    // A piece's sound plays on frames where the timer is within 0.02 s of its
                    // start offset. The clip comes from BridgeAudio but plays through this
                    // object's own audio source.
                    if (Math.Abs(time - startTimes[i]) < .02f)
                    {
                        audio.PlayOneShot(BridgeAudio.clip);
                    }
                }

                if (time >= totalTime)
                {
                    // Keeps the overshoot so the next hold counts from the true end. For example,
                    // time 0.52 with totalTime 0.5 leaves 0.02.
                    time -= totalTime;
                    state = BridgeState.Down;
                    if (InitialState == BridgeInitialState.Lowered) //once we roll into the down animation, remove the faulted pieces so they'll move along with the rest of the bridge
                        faultedPieces.Clear();
                    this.TriggerEnabled = true; //one we finish the transitioning cycle we can activate again the trigger for next usage
                }
            }
        }
        else if (state == BridgeState.DownToUp || state == BridgeState.UpToDown)
        {
            // transition between states
           
            for (int i = 0; i < pieces.Count; ++i)
            {
                // Faulted pieces are skipped, so they stay at the initial pose for this cycle.
                if (faultedPieces.Contains(i))
                    continue;

                pieces[i].UpdateRotation(time, startTimes[i], OnePieceTime, state == BridgeState.DownToUp);

                if (Math.Abs(time - startTimes[i]) < .02f)
                {
                    audio.PlayOneShot(BridgeAudio.clip);
                }
            }

            if (time >= totalTime)
            {
                time -= totalTime;
                state = state == BridgeState.DownToUp ? BridgeState.Up : BridgeState.Down;

                // Returning to the initial state frees the faulted pieces, so StartTransition
                // picks them afresh next cycle.
                if ((state == BridgeState.Down && InitialState == BridgeInitialState.Lowered) ||
                    (state == BridgeState.Up && InitialState == BridgeInitialState.Raised)
                    )
                {
                    faultedPieces.Clear();
                }

                // done moving
                if (state == BridgeState.Down ||
                   (state == BridgeState.Up && Type == BridgeType.TwoState ))
                {
                    // Triggering is re-enabled once the bridge rests Down, or rests Up as a
                    // TwoState bridge. AutoReturn and Switching bridges resting Up still have a
                    // hold to run.
                    this.TriggerEnabled = true; //one we finish the transitioning cycle we can activate again the trigger for next usage
                }
            }
        }
        else if (Type == BridgeType.Switching ||
                    (state == BridgeState.Up && Type == BridgeType.AutoReturn))
        {
           // when the bridge is up and it is a switching or returnable bridge
            if (state == BridgeState.Up && time >= UpTime)
            {
              
                // The Up hold is over, so lowering starts and the dumpsters open.
                StartTransition();
                if (controlledDumpsters != null && controlledDumpsters.Length > 0)
                {
                    for (int i = 0; i < controlledDumpsters.Length; ++i)
                    {
                        controlledDumpsters[i].BridgeOpen = true;
                    }

                } 
            }
            else if (state == BridgeState.Down)
            {
              
                // hold time is different the first time the bridge goes
                float holdTime = DownTime;
                // FirstDownTime replaces DownTime only for the first Down hold, and only when it
                // is positive.
                if (firstDown && FirstDownTime > 0f)
                {
                    holdTime = FirstDownTime;
                }

                //Close dumpsters when the bridge is about to close to prevent the trash from entering it
                if (holdTime - time < 1f ) 
                {
                    // Closes the dumpsters during the last second of the hold. For example, with
                    // holdTime 5 they close once time passes 4.
                    if (controlledDumpsters != null && controlledDumpsters.Length > 0)
                    {
                        for (int i = 0; i < controlledDumpsters.Length; ++i)
                        {
                            controlledDumpsters[i].BridgeOpen = false;
                        }
                    }
                }

                if (time >= holdTime)
                {
                    // The Down hold is over, so raising starts on its own; this is how a Switching
                    // bridge keeps cycling.
                    firstDown = false;
                    StartTransition();
                }
            }         
        }
    }

    /// <summary>
    /// Begins a transition from the current state. It computes each piece's start offset, may pick
    /// faulted pieces, and sets totalTime. It then resets the timer and turns Down into DownToUp,
    /// or any other state into UpToDown.
    /// </summary>
    private void StartTransition()
    {
        // setup start times for each piece
        if (startTimes == null)
        {
            startTimes = new float[pieces.Count];
        }

        float timeEnd = 0f;
        bool lastPieceFaulted = false;
        for (int i = 0; i < pieces.Count; ++i)
        {
            if (BuildType == BridgeBuildType.AtOnce)
            {
                startTimes[i] = 0f;
            }
            else if (BuildType == BridgeBuildType.Linear)
            {
                // For example, with 4 pieces the offsets are 0, 0.05, 0.10 and 0.15, so totalTime
                // is 0.15 + 0.35 = 0.5 s.
                startTimes[i] = i * LinearDelayTime;
            }
            else // random
            {
                // Each offset is uniform in [0, 0.25], so totalTime is at most 0.6 s.
                startTimes[i] = UnityEngine.Random.value * RandomMaxDelayTime;
            }

            if (startTimes[i] > timeEnd)
            {
                timeEnd = startTimes[i];
            }

            // Faults are picked only when leaving the initial state, so faulted pieces are left
            // behind in that pose.
            if ((state == BridgeState.Down && InitialState == BridgeInitialState.Lowered) ||
                (state == BridgeState.Up && InitialState == BridgeInitialState.Raised))
            {
                //picks the faulty pieces to be stopped at the X position in the animation
                if (FaultyPieces != null && FaultyPieces.Count > 0)
                {
                    // A piece is faulted only if it is listed, wins its probability roll, the cap
                    // is not yet reached, and the previous piece was not faulted, so two
                    // consecutive pieces are not both faulted in one pass. A probability of 0.3
                    // succeeds about 30% of the time.
                    if (!lastPieceFaulted && 
                        FaultyPieces.Contains(pieces[i]) && 
                        (UnityEngine.Random.Range(0f, 0.999f) < FaultProbabilities[FaultyPieces.IndexOf(pieces[i])]) && 
                        (faultedPieces.Count < MaxFaultedPieces))
                    {

                        faultedPieces.Add(i);
                        lastPieceFaulted = true;
                        // Dumpster i is paired with piece i and is opened when that piece is
                        // faulted.
                        if (controlledDumpsters != null && i < controlledDumpsters.Length)
                        {
                            controlledDumpsters[i].BridgeOpen = true;
                        }

                    }
                    else
                    {
                        lastPieceFaulted = false;
                    }
                }
            }   
        }

        totalTime = timeEnd + OnePieceTime;
        time = 0f;

        if (state == BridgeState.Down)
        {
            state = BridgeState.DownToUp;
        }
        else
        {
            state = BridgeState.UpToDown;
        }
    }

    /// <summary>
    /// triggerState 1 acts only on a Down bridge and 2 only on an Up one; any other value toggles
    /// whichever resting state applies. Returns false while moving, or while an AutoReturn bridge
    /// is Up, since Update lowers that bridge itself.
    /// </summary>
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        // not done transitioning
        if (triggerState == 1 && state != BridgeState.Down)
        {
            return false;
        }
        if (triggerState == 2 && state != BridgeState.Up)
        {
            return false;
        }
        if (state == BridgeState.DownToUp || state == BridgeState.UpToDown)
        {
            return false;
        }
        // one-shot bridge that is now up
        if (Type == BridgeType.AutoReturn && state == BridgeState.Up)
        {
            return false;
        }

        if (DelayedSwitching)
        {
            // After the first accepted trigger, the bridge keeps cycling on its own hold times.
            Type = BridgeType.Switching;
        }

        // don't allow more interaction until finished.
        TriggerEnabled = false;

        // TriggerEnabled stays false until Update sees the bridge come to rest.
        StartTransition();
        return true;
    }
}
