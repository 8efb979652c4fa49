/*
 * Drives a wall switch that turns its Switch_0 child between -90 and 90 degrees about Y. A click
 * hands the switch to the active Sellerio, DoAction flips the desired position, and Update
 * animates the turn and fires the trigger on arrival at a new position. Changing IsEnabled also
 * flips the switch but commits the new state at once, so that turn animates without firing.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

public class WallSwitch : ActionTrigger, IEnableable {
    public string PagerTextID;
    [SerializeThis]
    protected bool switchState;
    public AudioSource WallSwitchAudio;
    
    public bool SwitchState
    {
        get { return switchState; }
        set { switchState = value; }
    }
    
   
    public bool SingleUse = true;

    
    [SerializeThis]
    private bool _isEnabled = true;
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            // Setting the same value does nothing, so the switch flips only on a real change.
            if (_isEnabled == value) return;

            Switch();          
            // Committing SwitchState here means Update sees no change on arrival, so no trigger
            // fires.
            SwitchState = desiredState;
            _isEnabled = value;
            if (_isEnabled)
            {
                _activeObject.TurnOn();
            }
            else
            {
                _activeObject.TurnOff();
            }
        }
    }
    
    [SerializeThis]
    public bool DefaultState = true;
    
    [SerializeThis]
    public float SwitchTime = 0.666f;


    [SerializeThis]
    protected bool desiredState;
    [SerializeThis]
    protected float currentRotation;

    
    
    
    protected Transform switchTransform;

    private ActiveObject _activeObject;
    private GUIButtonObject _guiButtonObject;
    private GameObject _movementMarker;
    private ParticleSystem _movementParticleSystem;

    protected override void Awake()
    {
        base.Awake();

        switchTransform = FindChildRecursive("Switch_0");

        _activeObject = GetComponentInChildren<ActiveObject>();
        _guiButtonObject = GetComponentInChildren<GUIButtonObject>();
        _guiButtonObject.OnClicked += GUIButtonObjectOnOnClicked;

        _movementMarker = GameObject.Find("MovementMarker");
        if (_movementMarker != null)
        {
            _movementParticleSystem = _movementMarker.gameObject.GetComponentInChildren<ParticleSystem>();
        }

        if (this.IsBeingDeserialized()) return;

        // On fresh loads ActionEnabled starts from _isEnabled, which defaults to true.
        ActionEnabled = _isEnabled;

        SwitchState = DefaultState;
        desiredState = DefaultState;
        // True rests at 90 degrees and false at -90.
        currentRotation = desiredState ? 90 : -90;
    }

    protected override void OnDeserialized() {
    	base.OnDeserialized();

    	if(!_isEnabled) _activeObject.TurnOff();
    }

    private void GUIButtonObjectOnOnClicked(object sender, EventArgs eventArgs)
    {
        // Ignores clicks unless the switch's own flag and the base ActionEnabled are both set and
        // a Sellerio is active.
        if (!_isEnabled || !ActionEnabled) return;
        if (Singleton<GameManager>.Instance.ActiveSellerio == null) return;
        Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
        if (_movementParticleSystem != null)
        {
            _movementParticleSystem.Stop();
        }
    }

    public override void DoAction()
    {
        if (SingleUse && _isEnabled)
        {
            Switch();
            // Writes the field directly rather than through IsEnabled, whose setter would flip the
            // switch a second time.
            _isEnabled = false;
            _activeObject.TurnOff();
        }
        else if (!SingleUse)
        {
            Switch();
        }
    }

    public void Switch()
    {
        desiredState = !desiredState;
        WallSwitchAudio.Play();
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing) return;

        float goal = desiredState ? 90 : -90;
        if (currentRotation == goal) return;

        // Speed is 180/SwitchTime degrees per second, so with 0.666 that is about 270 and the full
        // 180-degree turn takes about 0.666 seconds.
        var delta = Time.deltaTime * 180f / SwitchTime;
        if (!desiredState) delta = -delta;


        currentRotation += delta;

        var finished = false;
        if (desiredState && currentRotation >= goal || !desiredState && currentRotation <= goal)
        {
            finished = true;
            currentRotation = goal;
        }

        var q = Quaternion.Euler(0, currentRotation, 0);
        switchTransform.localRotation = q;
        // The audio stops on every arrival, but the trigger fires only when the arrived position
        // differs from SwitchState.
        if (finished)
        {
            WallSwitchAudio.Stop();
            if (SwitchState != desiredState)
            {
                SwitchState = desiredState;
                trigger.DoTrigger();
            }
        }
    }
}
