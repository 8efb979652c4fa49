/*
 * Base for objects that fire an array of Triggerable targets, each with its own command and state,
 * optionally sweeping the camera to each target first. Without LookOnTrigger, TriggerTarget fires
 * every target at once. With it, targets with negative durations fire immediately, and the camera
 * visits the others one by one: a target fires when the camera reaches it, or at once if
 * WaitForCamera is off, and the time-elapsed event moves on to the next. Progress lives in
 * targetIndex and the waiting flags, which only the camera events registered in Awake advance.
 * Enemies stay paused, and Sellerio is optionally blocked, until the camera returns.
 */
using UnityEngine;

public abstract class Trigger : GameBaseBehaviour
{
    public Triggerable[] Targets; //!< Triggerables that are triggered

    /// <summary>
    /// Indexed like Targets, and missing entries fall back to LookOnDuration. A negative value
    /// fires that target without a camera look. After a camera arrival, only values strictly
    /// between -2 and 0 also fire straight away.
    /// </summary>
    public float[] Durations; //!< Distinct camera durations for each trigger target

    public TriggerCommand[] TriggerCommands; //!< What kind of commands will be performed, index correspond to Targets index.

    /// <summary>
    /// An entry of -1, or a missing entry, falls back to TriggerState.
    /// </summary>
    public int[] TriggerStates; //!< What state the triggerable will be set to, index correspond to Targets index.

    /// <summary>
    /// Also used when TriggerCommands is shorter than Targets.
    /// </summary>
    public TriggerCommand DefaultTriggerCommand; //!< DefaultCommand will be used if Targets Trigger Command is Default.

    public int TriggerState; //!< The triggered state of this trigger - defaults to 0

    public float LookOnDuration = 2; //!< How long the camera should look at target

    public bool LookOnTrigger; //!< On trigger, set camera target to the triggered object's CameraTarget, and then back to Sellerio

    public float CameraLookYaw = 10; //!< The camera yaw when looking on trigger

    //true=continue on camera reach, false=continue after x seconds
    public bool WaitForCamera = true; //!< Continue after camera reaches target, or after x seconds

    public bool WaitForCameraReturn; //!< Disable Sellerio until camera returns from target

    /// <summary>
    /// True only while a look sequence is still waiting for the camera to come back and
    /// WaitForCameraReturn is set.
    /// </summary>
    public bool WaitingForCamera //!< Used for tutorials waiting for player response.
    {
        get
        {
            return waitingForCameraReturn && WaitForCameraReturn;
        }
    }

    public bool Cinematics;

    public bool DisableSellerioDuringLook;

    /// <summary>
    /// These flags, together with targetIndex and sender, hold the progress of a look sequence and
    /// are saved with the level.
    /// </summary>
    [SerializeThis]
    protected bool waitingForCameraReach;

    [SerializeThis]
    protected bool waitingForCameraReturn;

    [SerializeThis]
    protected bool waitingForTimeElapse;

    [SerializeThis]
    protected bool cinematicsTriggered;

    [SerializeThis]
    protected int targetIndex;

    /// <summary>
    /// Set by TriggerTarget and passed to every target's Trigger call.
    /// </summary>
    [SerializeThis]
    private GameObject sender; //!< Reference to the OWNER of this trigger

    /// <summary>
    /// The four camera events registered here are what advance a look sequence after TriggerTarget
    /// starts it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        //Register to events
        EventManager.Register<CameraTmpTargetSetEvent>(cameraTargetSet);
        EventManager.Register<CameraReachedTmpTargetEvent>(cameraReachedTarget);
        EventManager.Register<CameraTmpTargetTimeElapsedEvent>(cameraTimeElapsed);
        EventManager.Register<CameraReturnedFromTmpTargetEvent>(cameraReturned);
    }

    /// <summary>
    /// Subclasses that override this must call the base, or the camera handlers stay registered
    /// after destruction.
    /// </summary>
    protected virtual void OnDestroy()
    {
        //Unregister to events
        EventManager.Unregister<CameraTmpTargetSetEvent>(cameraTargetSet);
        EventManager.Unregister<CameraReachedTmpTargetEvent>(cameraReachedTarget);
        EventManager.Unregister<CameraTmpTargetTimeElapsedEvent>(cameraTimeElapsed);
        EventManager.Unregister<CameraReturnedFromTmpTargetEvent>(cameraReturned);
    }

    /// <summary>
    /// Runs whenever any camera gets a temporary target. If it is not this trigger's current
    /// target, another look has taken the camera. This one then fires all remaining targets at
    /// once, releases Sellerio and the enemies, and turns cinematics off.
    /// </summary>
    protected void cameraTargetSet(CameraTmpTargetSetEvent data)
    {
        if(Targets == null || Targets.Length == 0)
            return;

        // Once every target has fired, targetIndex equals Targets.Length and nothing here runs, so
        // only cameraReturned can end the wait for return.
        if(targetIndex >= Targets.Length)
            return;

        var sender = data.Sender as SpringCamera;

        if(sender == null)
            return;

        // Skips the event raised by this trigger's own LookOnTriggerTarget call.
        if(sender.TempTarget == Targets[targetIndex].CameraTarget)
            return;

        if(waitingForCameraReach || waitingForTimeElapse)
        {
            waitingForCameraReach = false;
            waitingForTimeElapse = false;

            while(targetIndex < Targets.Length)
            {
                TriggerSingleTargetNow(targetIndex);
                ++targetIndex;
            }
        }

        if(waitingForCameraReturn)
        {
            waitingForCameraReturn = false;
            if(DisableSellerioDuringLook)
                Singleton<GameManager>.Instance.ActiveSellerio.BlockControlByTrigger = false;
            Singleton<GameManager>.Instance.UnpauseEnemies();
        }

        if(cinematicsTriggered)
        {
            var cinematicsCam = Singleton<GameManager>.Instance.ActiveCamera.gameObject.GetComponentInChildren<CinematicsCamera>();
            if(cinematicsCam != null)
            {
                cinematicsCam.TurnCinematicsOff();
                cinematicsTriggered = false;
            }
        }
    }

    /// <summary>
    /// Fires the target the camera has arrived at, then waits for the look time to elapse.
    /// Following targets with durations between -2 and 0 fire straight after. With durations {2,
    /// -1, -3, 2}, arrival fires targets 0 and 1 and stops at -3.
    /// </summary>
    protected void cameraReachedTarget(CameraReachedTmpTargetEvent data)
    {
        if(waitingForCameraReach)
        {
            waitingForCameraReach = false;
            waitingForTimeElapse = true;
            TriggerSingleTargetNow(targetIndex);
            ++targetIndex;

            while(targetIndex < Targets.Length && (TargetDuration(targetIndex) < 0 && TargetDuration(targetIndex) > -2))
            {
                TriggerSingleTargetNow(targetIndex);
                ++targetIndex;
            }
        }
    }

    /// <summary>
    /// When the look time at a target has elapsed, fires any following negative-duration targets
    /// and sends the camera to the next one. In the example above, this fires target 2 and looks at
    /// target 3. With none left, the sequence waits for cameraReturned.
    /// </summary>
    protected void cameraTimeElapsed(CameraTmpTargetTimeElapsedEvent data)
    {
        if(waitingForTimeElapse)
        {
            waitingForTimeElapse = false;

            while(targetIndex < Targets.Length && TargetDuration(targetIndex) < 0)
            {
                TriggerSingleTargetNow(targetIndex);
                ++targetIndex;
            }

            if(targetIndex < Targets.Length)
            {
                LookOnTriggerTarget(targetIndex);
                // With WaitForCamera the target fires on arrival in cameraReachedTarget; otherwise
                // it fires now and the next step waits for the time to elapse.
                if(WaitForCamera)
                    waitingForCameraReach = true;
                else
                {
                    waitingForTimeElapse = true;
                    TriggerSingleTargetNow(targetIndex);
                    ++targetIndex;

                    while(targetIndex < Targets.Length && TargetDuration(targetIndex) < 0)
                    {
                        TriggerSingleTargetNow(targetIndex);
                        ++targetIndex;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a look sequence: unblocks Sellerio if it was blocked, unpauses the enemies and turns
    /// cinematics off.
    /// </summary>
    protected void cameraReturned(CameraReturnedFromTmpTargetEvent data)
    {
        if(waitingForCameraReturn)
        {
            waitingForCameraReturn = false;
            if(DisableSellerioDuringLook)
                Singleton<GameManager>.Instance.ActiveSellerio.BlockControlByTrigger = false;
            Singleton<GameManager>.Instance.UnpauseEnemies();

            if(cinematicsTriggered)
            {
                var cinematicsCam = Singleton<GameManager>.Instance.ActiveCamera.gameObject.GetComponentInChildren<CinematicsCamera>();
                if(cinematicsCam != null)
                {
                    cinematicsCam.TurnCinematicsOff();
                    cinematicsTriggered = false;
                }
            }
        }
    }

    /// <summary>
    /// False when there are no targets or when any single target is disabled.
    /// </summary>
    public virtual bool TriggerEnabled
    {
        get
        {
            if(Targets == null || Targets.Length == 0)
                return false;

            for(var i = 0; i < Targets.Length; ++i)
                if(!Targets[i].TriggerEnabled)
                    return false;

            return true;
        }
    }

    /// <summary>
    /// Returns true with no targets, and ignores calls while the camera is still travelling to a
    /// target. A look sequence always returns true because its targets fire later; only the direct
    /// path returns the combined target results.
    /// </summary>
    protected virtual bool TriggerTarget(GameObject sender = null)
    {
        if(Targets == null || Targets.Length == 0)
            return true;

        if(waitingForCameraReach)
            return true;

        //Trigger all Targets
        this.sender = sender;

        // Cinematics are switched on once per sequence, and only if the active camera has a
        // CinematicsCamera child.
        if(Cinematics && !cinematicsTriggered)
        {
            var cinematicsCam = Singleton<GameManager>.Instance.ActiveCamera.gameObject.GetComponentInChildren<CinematicsCamera>();
            if(cinematicsCam != null)
            {
                cinematicsCam.TurnCinematicsOn(true);
                cinematicsTriggered = true;
            }
        }

        if(LookOnTrigger)
        {
            // Enemies are paused and the return wait is set before any target fires;
            // cameraReturned or cameraTargetSet undoes both.
            Singleton<GameManager>.Instance.PauseEnemies();
            if(DisableSellerioDuringLook)
                Singleton<GameManager>.Instance.ActiveSellerio.BlockControlByTrigger = true;
            waitingForCameraReturn = true;

            // Restarts from the first target. With durations {-1, 2}, target 0 fires here and the
            // camera then looks at target 1.
            targetIndex = 0;
            while(targetIndex < Targets.Length && TargetDuration(targetIndex) < 0)
            {
                TriggerSingleTargetNow(targetIndex);
                ++targetIndex;
            }

            if(targetIndex < Targets.Length)
            {
                LookOnTriggerTarget(targetIndex);
                if(WaitForCamera)
                    waitingForCameraReach = true;
                else
                {
                    waitingForTimeElapse = true;
                    TriggerSingleTargetNow(targetIndex);
                    ++targetIndex;

                    while(targetIndex < Targets.Length && TargetDuration(targetIndex) < 0)
                    {
                        TriggerSingleTargetNow(targetIndex);
                        ++targetIndex;
                    }
                }
            }
        }
        else
        {
            // No camera look, so all targets fire in this frame.
            return TriggerNow();
        }

        return true;
    }

    /// <summary>
    /// Fires each target with its computed state and the stored sender. Every target is called even
    /// after a failure, and the result is true only if all succeed.
    /// </summary>
    protected virtual bool TriggerNow()
    {
        if(Targets == null || Targets.Length == 0)
            return true;

        //Trigger all Targets
        var retVal = true;

        for(var i = 0; i < Targets.Length; ++i)
            if(!Targets[i].Trigger(GetTriggerState(i), sender))
                retVal = false;

        return retVal;
    }

    /// <summary>
    /// Combines the command, the per-target state and the target's current state. With a state of
    /// 3: RotateRight takes current 2 to 0, and RotateLeft takes current 0 to 2. Switch flips 0 and
    /// 1.
    /// </summary>
    private int GetTriggerState(int index)
    {
        var command = DefaultTriggerCommand;

        // A command of Default here, or an index past the array, falls back to
        // DefaultTriggerCommand.
        if(TriggerCommands != null && index >= 0 && index < TriggerCommands.Length && TriggerCommands[index] != TriggerCommand.Default)
            command = TriggerCommands[index];

        var triggerState = TriggerState;
        if(TriggerStates != null && index >= 0 && index < TriggerStates.Length && TriggerStates[index] != -1)
            triggerState = TriggerStates[index];

        var currentState = Targets[index].TriggerState;

        var newState = 0;

        switch(command)
        {
        case TriggerCommand.Noop:
            newState = currentState;
            break;
        case TriggerCommand.Set:
            newState = triggerState;
            break;
        case TriggerCommand.Increment:
            newState = currentState + 1;
            break;
        case TriggerCommand.Decrement:
            newState = currentState - 1;
            break;
        case TriggerCommand.RotateRight:
            newState = (currentState + 1) % triggerState;
            break;
        case TriggerCommand.RotateLeft:
            newState = (currentState > 0 ? currentState : triggerState) - 1;
            break;
        case TriggerCommand.Switch:
            newState = 1 - currentState;
            break;
        // Reached when DefaultTriggerCommand is itself Default, giving state 0.
        default:
            newState = 0;
            break;
        }

        return newState;
    }

    /// <summary>
    /// An index outside Targets is skipped and reported as success.
    /// </summary>
    protected bool TriggerSingleTargetNow(int index)
    {
        if(Targets == null || Targets.Length == 0 || index < 0 || index >= Targets.Length)
            return true;

        return Targets[index].Trigger(GetTriggerState(index), sender);
    }

    /// <summary>
    /// Replaces only the first target and keeps any others. Arrays are created with one slot only
    /// when missing, and an existing Durations array is left as it is.
    /// </summary>
    public virtual void SetTarget(Triggerable target)
    {
        if(Targets == null || Targets.Length == 0)
            Targets = new Triggerable[1];

        if(Durations == null)
        {
            Durations = new float[1];
            Durations[0] = LookOnDuration;
        }

        Targets[0] = target;
    }

    /// <summary>
    /// Sends the active camera to the target for the given duration at distance 8. The yaw sign
    /// depends on which side of the trigger the target lies: with CameraLookYaw 10, a target to the
    /// right gets 10 and one to the left gets -10.
    /// </summary>
    protected void LookOnTriggerTarget(int index)
    {
        var cameraDuration = TargetDuration(index);

        //Set new camera target
        Singleton<GameManager>.Instance.ActiveCamera.SetTempTarget(Targets[index].CameraTarget, cameraDuration);

        Singleton<GameManager>.Instance.ActiveCamera.SetTempDistance(8);
        //Set new camera rotation
        float yaw = Targets[index].CameraTarget.transform.position.x > CachedTransform.position.x ? CameraLookYaw : -CameraLookYaw;
        Singleton<GameManager>.Instance.ActiveCamera.SetTempRotation(yaw, 10);
    }

    /// <summary>
    /// Negative results are the signal the sequence uses to fire a target without a look.
    /// </summary>
    protected float TargetDuration(int index)
    {
        return Durations != null && index < Durations.Length ? Durations[index] : LookOnDuration;
    }

    /// <summary>
    /// Unity stores enum fields by value, so reordering these members would change the meaning of
    /// commands already set in scenes.
    /// </summary>
    public enum TriggerCommand
    {
        Set,
        Noop,
        Increment,
        Decrement,
        RotateRight,
        RotateLeft,
        Switch,
        Default
    }
}
