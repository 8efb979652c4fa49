/*
 * Runs a switch-panel puzzle. The player flips child levers while the summed current stays under a
 * limit, and all levers must end up on. Hacking opens the box, captures input and enables the
 * levers; dismissing reverses this. FixedUpdate animates the door and totals lever currents. If
 * the total overloads for too long, every lever is reset. Once all are on, it waits, then fires
 * the finish events and the optional trigger. A smoothed current drives the meter needle.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Crane;
using Assets.Scripts.GUI;
using Assets.Scripts.Triggers;
using UnityEngine;

public class PowerUp : Hackable
{
    private enum PowerUpState
    {
        Ready,
        Finishing,
        Finished,
    }

    private PowerUpSwitch[] _switches;
    private const float DelayAfterFinish = 2.0f;
    private const float AllowedOverloadTime = 0.5f;

    /// <summary>
    /// Ceiling for the summed lever current; it also sets the meter's full scale at 1.333 times
    /// this value.
    /// </summary>
    public float MaximumAllowedCurrent = 1.0f;

    /// <summary>
    /// Indexed in step with the child switches found in Awake, so it needs at least as many entries
    /// as there are switches.
    /// </summary>
    public float[] Currents;
    public float[] PeakMultipliers;

    public bool Cinematics;

    private Transform _arrow;
    private Transform _door;

    /// <summary>
    /// Seconds the total has stayed above the limit; the fields marked SerializeThis survive save
    /// and load.
    /// </summary>
    [SerializeThis]
    private float _overloadTime;
    [SerializeThis]
    private float _prevSoftCurrent;
    [SerializeThis]
    private float _softCurrent;
    [SerializeThis]
    private float _time;
    [SerializeThis]
    private float _hackingTime;
    [SerializeThis]
    private PowerUpState _state;
    [SerializeThis]
    private bool _hacking;
    [SerializeThis]
    private int _selectedSwitch;

    public ManualTrigger Trigger;

    protected override void Awake()
    {
        base.Awake();
        cancelByClick = false;
        _arrow = FindChildRecursive("AmperMeterArrow");
        _door = FindChildRecursive("PowerUpBoxDoor");
        // Switch current settings are not marked SerializeThis, so they are reapplied on every
        // Awake, including before the deserialization early return.
        _switches = GetComponentsInChildren<PowerUpSwitch>();
        for (int i = 0; i < _switches.Length; i++)
        {
            _switches[i].NormalCurrent = Currents[i];
            _switches[i].PeakMultiplier = PeakMultipliers[i];
        }

        if (this.IsBeingDeserialized())
            return;
        _state = PowerUpState.Ready;
        _hacking = false;
        _prevSoftCurrent = _softCurrent = 0.0f;
        _time = 0.0f;
        _hackingTime = 0.0f;
        _overloadTime = 0.0f;
        _selectedSwitch = 0;
    }

    private void OnDestroy()
    {
        EventManager.Unregister<CinematicCancelledEvent>(CinematicsCancelled);
    }

    /// <summary>
    /// Sends every lever back toward off and clears overload time. It does not touch the Finishing
    /// delay, so Ready is set again here.
    /// </summary>
    public void Reset()
    {
        _state = PowerUpState.Ready;
        for (int i = 0; i < _switches.Length; i++)
        {
            _switches[i].Reset();
            _overloadTime = 0.0f;
        }
    }

    public override void InvokeGUI(TriggerableHackingProxy hackingProxy)
    {
        // Guard so a second invocation does not capture input twice or restart the door animation.
        if (_hacking)
            return;

        Singleton<GameManager>.Instance.CaptureInput(this);
        _hacking = true;
        _selectedSwitch = 0;
        EnableControls();

        if (Cinematics)
        {
            var cam = Singleton<GameManager>.Instance.ActiveCamera.GetComponentInChildren<CinematicsCamera>();
            if (cam != null)
            {
                cam.TurnCinematicsOn(true);
                EventManager.Register<CinematicCancelledEvent>(CinematicsCancelled);
            }
        }
    }

    /// <summary>
    /// Ends the session as if hacking finished but leaves the puzzle state unchanged, so it can be
    /// hacked again.
    /// </summary>
    private void CinematicsCancelled(CinematicCancelledEvent data)
    {
        DismissGUI();
        EventManager.FireEvent(new HackingFinished(this));
    }

    public override void DismissGUI()
    {
        // Guard makes repeated dismissals harmless, including one after CinematicsCancelled.
        if (!_hacking) return;

        if(Cinematics)
            EventManager.Unregister<CinematicCancelledEvent>(CinematicsCancelled);

        Singleton<GameManager>.Instance.ReleaseInput();
        _hacking = false;
        DisableControls();
    }
  
    private void UpdateControls()
    {
        for (int i = 0; i < _switches.Length; i++)
        {
            // Only the selected lever's indicator is lit, and only with a gamepad, since mouse
            // players click levers directly.
            if (i == _selectedSwitch && Singleton<GameManager>.Instance.GamepadConnected)
                _switches[i].TurnOn();
            else
                _switches[i].TurnOff();
        }
    }

    private void HandleInput()
    {
        // Skip when another object holds the captured input. Left wins over Right in the same
        // frame, and the index is clamped to 0..length-1.
        if (Singleton<GameManager>.Instance.GetCapturedInput(false) != this) return;
        if (Singleton<GameManager>.Instance.Controls.Left())
        {
            if (_selectedSwitch > 0) _selectedSwitch--;
        }
        else if (Singleton<GameManager>.Instance.Controls.Right() && _selectedSwitch < _switches.Length - 1)
            _selectedSwitch++;

        if (Singleton<GameManager>.Instance.Controls.Action())
            _switches[_selectedSwitch].SwitchFlipped(this, System.EventArgs.Empty);
    }

    private void EnableControls()
    {
        // Restarts the door timer so the door animates from its start position on each open or
        // close.
        _hackingTime = 0.0f;
        for (int i = 0; i < _switches.Length; i++)
        {
            _switches[i].Enable();
        }
    }

    private void DisableControls()
    {
        _hackingTime = 0.0f;
        for (int i = 0; i < _switches.Length; i++)
        {
            _switches[i].Disable();
            _switches[i].TurnOff();
        }
    }

    private void Update()
    {
        if(LevelSerializer.IsDeserializing)
            return;

        if (_hacking)
        {
            HandleInput();
            UpdateControls();
        }
    }

    private void FixedUpdate()
    {
        if(LevelSerializer.IsDeserializing)
            return;

        _hackingTime += Time.fixedDeltaTime;    
        // Door angle over two seconds, e.g. at 1 s: 0.5*135 = 67.5°. It opens toward 135° while
        // hacking and closes back to 0° otherwise.
        float angle = Mathf.Clamp (_hackingTime / DelayAfterFinish, 0.0f, 1.0f) * 135.0f;
        angle = (_hacking) ? angle : 135.0f - angle;
        _door.localRotation = Quaternion.Euler (new Vector3 (-angle, 0, 0));

        // The door keeps animating after Finished, but the puzzle logic and the needle stop here.
        if (_state == PowerUpState.Finished) return;

        _time += Time.fixedDeltaTime;

        bool completed = true;
        float totalCurrent = 0.0f;
        for (int i = 0; i < _switches.Length; i++)
        {
            totalCurrent += _switches[i].CurrentCurrent();
            // A lever counts as on while still switching on. With no switches, completed stays
            // true and the total stays 0.
            completed &= _switches[i].IsOn;
        }

        
        switch (_state)
        {
            case PowerUpState.Ready:
                // Overload example: NormalCurrent 0.4 and PeakMultiplier 3 draw 1.2 while
                // switching on. That exceeds 1.0, and after more than 0.5 s everything resets.
                if (totalCurrent > MaximumAllowedCurrent)
                {
                    // Inside FixedUpdate, Time.deltaTime returns the fixed step.
                    _overloadTime += Time.deltaTime;
                    if (_overloadTime > AllowedOverloadTime)
                        Reset();
                }
                else
                {
                    // Any step within the limit clears accumulated overload, so only a continuous
                    // overload triggers the reset.
                    _overloadTime = 0;

                    if (completed)
                    {
                        _state = PowerUpState.Finishing;
                        _time = 0.0f;
                    }
                }
                break;
            case PowerUpState.Finishing:
                // _time was zeroed on entering Finishing, so this waits DelayAfterFinish seconds
                // with all levers on.
                if (_time >= DelayAfterFinish)
                {
                    _state = PowerUpState.Finished;

                    if (Cinematics)
                    {
                        var cam = Singleton<GameManager>.Instance.ActiveCamera.GetComponentInChildren<CinematicsCamera>();
                        if (cam != null)
                        {
                            cam.TurnCinematicsOff();
                        }
                    }

                    EventManager.FireEvent(new HackingFinished(this));

                    if (Trigger != null)
                        Trigger.DoTrigger();

                    EventManager.FireEvent(new MinigameFinishedEvent(this));
                    EventManager.FireEvent(new PagerMessageEvent(this) { MessageType = PagerMessageType.PuzzleSolved, TimeOut = 3f });
                }
                break;
        }

        // Since they're looking at a needle, use some normalish acceleration rather than a constant update rate
        // softCurrent += (targetCurrent - softcurrent) * blendrate * deltaTime
        float newCurrent = _softCurrent;
        // Extrapolates with the last step's change (2*s - prev), so the needle keeps velocity. The
        // blend below then pulls it toward the real total.
        _softCurrent = _softCurrent*2 - _prevSoftCurrent;
        _softCurrent += (totalCurrent - _softCurrent) * 5 * Time.deltaTime;
        _softCurrent = Mathf.Clamp (_softCurrent, 0.0f, MaximumAllowedCurrent*1.333f);
        _prevSoftCurrent = newCurrent;

        // Maps 0..1.333*Max to 45°..-45°. At exactly Max: 45 - 0.75*90 = -22.5°.
        _arrow.localRotation = Quaternion.Euler(new Vector3(0, 45 - (_softCurrent / (MaximumAllowedCurrent*1.333f)) * 90, 0));
    }
}
