/*
 * Drives a lever that the player clicks to hand to the active Sellerio's DoAction. The lever's own
 * DoAction flips the desired position, and Update swings the Lever_0 child toward it, committing
 * SwitchState and firing the attached trigger only on arrival at a new position. The enabled state
 * is mirrored onto a child ActiveObject, and a single-use lever disables itself after its first
 * switch.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

public class Lever : ActionTrigger, IEnableable
{
    public string PagerTextID;
    [SerializeThis]
    protected bool switchState;

    public AudioSource LeverAudio;

    [SerializeField]
    protected bool EnabledFromStart = true;

    [SerializeField]
    private float leverAngle = 30.0f;

    [SerializeThis]
    private bool _isEnabled = true;
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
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
    public bool SingleUse = true;
    
    [SerializeThis]
    public bool DefaultState = true;
    
    [SerializeThis]
    public float SwitchTime = 2f;

    public bool SwitchState
    {
        get { return switchState; }
        set { switchState = value; }
    }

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

        switchTransform = FindChildRecursive("Lever_0");

        _activeObject = GetComponentInChildren<ActiveObject>();
        _guiButtonObject = GetComponentInChildren<GUIButtonObject>();
        _guiButtonObject.OnClicked += GUIButtonObjectOnOnClicked;

        _movementMarker = GameObject.Find("MovementMarker");
        if (_movementMarker != null)
        {
            _movementParticleSystem = _movementMarker.gameObject.GetComponentInChildren<ParticleSystem>();
        }



        if (this.IsBeingDeserialized()) return;

        SwitchState = DefaultState;
        desiredState = DefaultState;
        // Rest angles sit leverAngle either side of 180, so with the default 30 they are 210 for
        // true and 150 for false.
        currentRotation = desiredState ? 180+leverAngle : 180-leverAngle;
    }

    private void Start() 
    {
        if (this.IsBeingDeserialized()) return;

    	ActionEnabled = IsEnabled = EnabledFromStart;

        Init();
    }

    private void Init()
    {
        // Reapplies the off visual for a disabled lever and is called from Start and from
        // OnDeserialized, where Start's own work is skipped.
        if (!_isEnabled)
        {
            _activeObject.TurnOff();
        }
    }

    private void GUIButtonObjectOnOnClicked(object sender, EventArgs eventArgs)
    {
        // Ignores clicks unless the lever's own flag and the base ActionEnabled are both set and a
        // Sellerio is active.
        if (!IsEnabled || !ActionEnabled) return;
        if (Singleton<GameManager>.Instance.ActiveSellerio == null) return;
        Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
        if (_movementParticleSystem != null)
        {
            _movementParticleSystem.Stop();
        }
    }

    protected override void OnDeserialized()
    {
        base.OnDeserialized();
        Init();
    }

    public override void DoAction()
    {
        // A single-use lever switches once and then disables itself, so it ignores any later call,
        // while a reusable lever switches every time.
        if (SingleUse && IsEnabled)
        {
            Switch();
            IsEnabled = false;
        }
        else if (!SingleUse)
        {
            Switch();
        }
    }

    public void Switch()
    {
        desiredState = !desiredState;
        LeverAudio.Play();
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing) return;

        // Each frame moves the angle toward the goal at 180/SwitchTime degrees per second. With
        // SwitchTime 2 that is 90 per second, so the 60-degree sweep for leverAngle 30 takes about
        // two thirds of a second.
        float goal = desiredState ? 180+leverAngle : 180-leverAngle;
        if (currentRotation == goal) return;

        var delta = Time.deltaTime * 180f / SwitchTime;
        if (!desiredState) delta = -delta;

        currentRotation += delta;

        var finished = false;
        if (desiredState && currentRotation >= goal || !desiredState && currentRotation <= goal)
        {
            finished = true;
            // Snapping to the exact goal lets the equality check above stop all further work once
            // the swing ends.
            currentRotation = goal;
        }

        var q = Quaternion.Euler(0, -90, currentRotation);
        switchTransform.localRotation = q;
        // Fires only when the position it arrives at differs from the committed one, so switching
        // back before arrival fires nothing.
        if (finished && SwitchState != desiredState)
        {
            SwitchState = desiredState;
            trigger.DoTrigger();

            LeverAudio.Stop();
        }
    }
}
