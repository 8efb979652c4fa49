/*
 * Drives a countdown icon above a catcher. Each frame it checks whether the catcher is on a guard
 * task in the Guard state, or on a charge task in the Charge state, and counts down the time left
 * until the task manager's switch interval. The remaining fraction picks one of 25 materials on a
 * camera-facing quad, while a four-state pop machine scales the quad up or down over half a
 * second. Start must find the catcher, its task manager, the quad and exactly 25 materials, or
 * Update does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActorTimeIcon : GameBaseBehaviour
{
    //- Public Enumerators ----------------------------------------------------------------------------------------------

    public enum TimeIconState
    {
        Showing,
        Shown,
        Hiding,
        Hidden
    }

    //- Private Constants -----------------------------------------------------------------------------------------------

    private const double _popDuration = 0.5;

    //- Private Variables -----------------------------------------------------------------------------------------------

    private TaskableCatcher             _catcher;
    private AIRuntimeController         _controller;
    private CatcherTasksManager         _tasksManager;
    [SerializeThis]private TimeIconState            _state;
    private Transform               _iconQuad;                  // Icon Quad gameobject.

    //- Public Properties -----------------------------------------------------------------------------------------------   

    public TimeIconState State
    {
        get { return _state; }

        private set
        {
            _state = value;
        }
    }

    //- Public Variables ------------------------------------------------------------------------------------------------

    public List<Material> Materials;

    //- Private Variables -----------------------------------------------------------------------------------------------

    private bool _initialized = false;

    [SerializeThis]private double _popCurrTime = 0;

    /// <summary>
    /// Fraction of the countdown still left, from 1 at the start to 0 when time is up; 0 also means
    /// no countdown is running.
    /// </summary>
    [SerializeThis]private double _progress = 0;

    [SerializeThis]private float _time = 0;
    [SerializeThis]private float _remainingTime = 0;

    //- Public Properties -----------------------------------------------------------------------------------------------

    public double Progress
    {
        get { return _progress; }

        // Clamps to [0, 1]: setting 1.4 stores 1, and setting -0.2 stores 0.
        set { _progress = Math.Min(1, Math.Max(0, value)); }
    }

    //- Unity Events ----------------------------------------------------------------------------------------------------

    void Start()
    {
        // The catcher and the runtime controller are both read from the parent transform, so the
        // icon must be a direct child of the catcher.
        _catcher = CachedTransform.parent.GetComponent<TaskableCatcher>();
        _tasksManager = _catcher.CatcherTasksManager;
        _controller   = CachedTransform.parent.GetComponent<AIRuntimeController>();
        // Get references of child signs.
        _iconQuad = FindChildRecursive("IconQuad");

        // With any of these references missing, or any material count other than 25, Update
        // returns at once.
        _initialized = _tasksManager != null && _iconQuad != null && _catcher != null && Materials.Count == 25;

        // If doesnt need to update.
        if (this.IsBeingDeserialized())
            return;
    }

    public void Update ()
    {
        if (LevelSerializer.IsDeserializing)
            return;
        if (!_initialized)
            return;


        // If Taskable Catcher is dying (ragdolling), do not show the indicator.
        if(_catcher.RagdollSwitcher.Ragdoll)
        {
            _iconQuad.localScale = new Vector3(0, 0, 0);
            return;
        }

        //rotate the quad to face the camera
        _iconQuad.rotation = GameManager.Instance.ActiveCamera.CachedTransform.rotation;

        //update progress
        AISystem.States.State state = _controller.CurrentState;
        // The countdown runs only when the task type and the controller's current state match: a
        // guard task in Guard, or a charge task in Charge.
        CatcherTask task = _catcher.CurrentTask;
        if (task is CatcherGuardTask && state is AISystem.States.TaskableCatcherAI.Guard)
        {
            // Progress 0 marks a countdown that has not started. The first frame takes the time
            // left before the task manager's switch and sets progress to 0.001, so the next frame
            // counts down instead of restarting.
            if (Progress == 0)
            {
                _time = _remainingTime = _tasksManager.TaskSwitchInterval - _tasksManager.TaskTime;
                Progress = 0.001;
            }
            else
            {
                _remainingTime -= Time.deltaTime;
                // Example: TaskSwitchInterval 10 and TaskTime 4 give 6 seconds; after 3 seconds
                // the progress is 0.5. Once the remainder goes negative, progress clamps to 0 and
                // the next frame starts a fresh countdown.
                Progress       = Mathf.Max(0, Mathf.Min(1, _remainingTime / _time));
            }
        }
        else if(task is CatcherChargeTask && state is AISystem.States.TaskableCatcherAI.Charge)
        {
            if (Progress == 0)
            {
                _time = _remainingTime = _tasksManager.TaskSwitchInterval - _tasksManager.TaskTime;
                Progress = 0.001;
            }
            else
            {
                _remainingTime -= Time.deltaTime;
                Progress       = Mathf.Max(0, Mathf.Min(1, _remainingTime / _time));
            }
        }
        else
        {
            // Leaving Shown resets the pop timer so the hide animation plays from its start; from
            // Showing or Hiding the timer simply continues.
            if (_state == TimeIconState.Shown)
                _popCurrTime = 0;
            _state    = TimeIconState.Hiding;
            Progress = 0;
        }

        switch (_state)
        {
            case TimeIconState.Hidden:
                if (_progress != 0)
                {
                    _state = TimeIconState.Showing;
                    _popCurrTime = 0;
                }
                _iconQuad.localScale = new Vector3(0, 0, 0);
                break;
            case TimeIconState.Hiding:
                _popCurrTime += Time.deltaTime;
                if (_popCurrTime > _popDuration)
                {
                    _progress    = 0;
                    _state = TimeIconState.Hidden;
                }
                // The normalised time is clamped before SmoothStep, so overshooting 0.5 seconds
                // still gives scale 0; at 0.25 seconds the scale is 0.5.
                float hidingScale = Mathf.SmoothStep(1, 0, Mathf.Min(1, Mathf.Max(0, (float) (_popCurrTime / _popDuration))));
                _iconQuad.localScale = new Vector3(hidingScale, hidingScale, hidingScale);
                break;
            case TimeIconState.Showing:
                _popCurrTime += Time.deltaTime;
                if (_popCurrTime > _popDuration)
                {
                    _state = TimeIconState.Shown;
                }
                float showingScale = Mathf.SmoothStep(0, 1, Mathf.Min(1, Mathf.Max(0, (float)(_popCurrTime / _popDuration))));
                _iconQuad.localScale = new Vector3(showingScale, showingScale, showingScale);
                break;
            case TimeIconState.Shown:
                if (_progress == 1)
                {
                    _state = TimeIconState.Hiding;
                    _popCurrTime = 0;
                }
                _iconQuad.localScale = new Vector3(1, 1, 1);
                break;
        }

        // Maps the remaining fraction to a material index by truncation: progress 1 gives index 0,
        // 0.5 gives 12, and 0 gives 24, which is why Start requires 25 materials.
        _iconQuad.renderer.material = Materials[(int) ((1-_progress) * 24)];
    }
}
