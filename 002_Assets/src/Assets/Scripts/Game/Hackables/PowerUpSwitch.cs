/*
 * Animates one lever through off, switching-on, on and switching-off, with two-second timed
 * transitions. It reports the current drawn in each state, and an inrush peak while switching on.
 * Enable and Disable add or remove the click handler on the child button, guarded by _enabled.
 * OnDeserialized restores the handler and the glow colour after loading. TurnOn and TurnOff light
 * the indicator separately from the lever state.
 */
using UnityEngine;

public class PowerUpSwitch : GameBaseBehaviour
{
    private enum PowerUpSwitchState
    {
        Off = 0,
        SwitchingOn,
        On,
        SwitchingOff,
    }

    /// <summary>
    /// Seconds a transition takes; _time counts from 0 up to this within a transition.
    /// </summary>
    private const float SwitchTime = 2.0f;

    [SerializeThis]
    private PowerUpSwitchState _state;
    [SerializeThis]
    private float _time;
    [SerializeThis]
    private bool _enabled;

    private MeshRenderer _renderer;

    private Transform _switch;

    private Assets.Scripts.Game.GUIButtonObject _button;

    private ActiveObject _rcdActiveObject;
    private ActiveObject _leverActiveObject;

    public float PeakMultiplier { get; set; }
    public float NormalCurrent { get; set; }

    /// <summary>
    /// True during SwitchingOn as well, so the panel treats a lever as on the moment it starts
    /// moving up.
    /// </summary>
    public bool IsOn
    {
        get
        {
            return _state == PowerUpSwitchState.On || _state == PowerUpSwitchState.SwitchingOn;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        _switch = FindChildRecursive("Switch");

        var rcd = FindChildRecursive("rcd");

        _renderer = rcd.GetComponent<MeshRenderer>();
        _button = GetComponentInChildren<Assets.Scripts.Game.GUIButtonObject>();
        _rcdActiveObject = rcd.GetComponent<ActiveObject>();
        _leverActiveObject = _switch.GetComponent<ActiveObject>();
        if (this.IsBeingDeserialized())
            return;
        _state = PowerUpSwitchState.Off;
        _time = 0.0f;
        _enabled = false;
        _leverActiveObject.TurnOff();
        _rcdActiveObject.TurnOff(Color.black, false);
    }

    /// <summary>
    /// The click subscription and material colour are not serialized, so they are rebuilt from the
    /// saved _enabled and _state.
    /// </summary>
    void OnDeserialized()
    {
        ResolveMaterial();
        if (_enabled)
        {
            _button.OnClicked += SwitchFlipped;
            _leverActiveObject.enabled = true;
        }
    }

    public void Enable()
    {
        // Guard prevents subscribing SwitchFlipped twice, which would flip the lever twice per
        // click.
        if (_enabled) return;

        _enabled = true;
        _button.OnClicked += SwitchFlipped;
        _leverActiveObject.TurnOn(true);
    }

    public void Disable()
    {
        if (!_enabled) return;

        _enabled = false;
        _button.OnClicked -= SwitchFlipped;
        _leverActiveObject.TurnOff();
    }

    public void TurnOn()
    {
        // The IsEnabled checks avoid reissuing the call every frame, since PowerUp calls these
        // from Update.
        if (_rcdActiveObject != null && !_rcdActiveObject.IsEnabled)
            _rcdActiveObject.TurnOn(false);
    }

    public void TurnOff()
    {
        if (_rcdActiveObject != null && _rcdActiveObject.IsEnabled)
            _rcdActiveObject.TurnOff(Color.black, false);
    }

    private Color ResolveIllumiColor()
    {
        if (_state == PowerUpSwitchState.On || _state == PowerUpSwitchState.SwitchingOn)
            return Color.white;
        return Color.black;
    }

    private void ResolveMaterial()
    {
        // Colour changes only between the on-like and off-like state pairs, so calls after flips
        // and resets are enough. Timed completions in Update keep the same colour.
        _renderer.material.SetColor("_IllumiColor", ResolveIllumiColor());
    }

    public void Reset()
    {
        switch (_state)
        {
            case PowerUpSwitchState.Off:
            case PowerUpSwitchState.SwitchingOff:
                //nothing
                break;
            case PowerUpSwitchState.SwitchingOn:
                _state = PowerUpSwitchState.SwitchingOff;
                // Reverses mid-travel from the same position. For example, 0.5 s into switching on
                // becomes SwitchingOff with _time 1.5, and (2-1.5)/2 equals the former 0.5/2.
                _time = SwitchTime - _time;
                break;
            case PowerUpSwitchState.On:
                _state = PowerUpSwitchState.SwitchingOff;
                _time = 0.0f;
                break;
        }

        ResolveMaterial();
    }

    public float CurrentCurrent()
    {
        float current = 0.0f;

        switch (_state)
        {
            case PowerUpSwitchState.Off:
                current = 0.0f;
                break;
            case PowerUpSwitchState.SwitchingOn:
                // Inrush: the lever draws the peak current for the whole switching-on period.
                current = PeakMultiplier*NormalCurrent;
                break;
            case PowerUpSwitchState.SwitchingOff:
                current = 0.0f;
                break;
            case PowerUpSwitchState.On:
                current = NormalCurrent;
                break;
        }

        return current;
    }

    public void SwitchFlipped(object sender, System.EventArgs e)
    {
        switch (_state)
        {
            case PowerUpSwitchState.Off:
                _state = PowerUpSwitchState.SwitchingOn;
                _time = 0.0f;
                break;
            case PowerUpSwitchState.SwitchingOn:
                _state = PowerUpSwitchState.SwitchingOff;
                _time = SwitchTime - _time;
                break;
            case PowerUpSwitchState.On:
                _state = PowerUpSwitchState.SwitchingOff;
                _time = 0.0f;
                break;
            case PowerUpSwitchState.SwitchingOff:
                _state = PowerUpSwitchState.SwitchingOn;
                _time = SwitchTime - _time;
                break;
        }

        ResolveMaterial();
    }

    void Update()
    {
        if (LevelSerializer.IsDeserializing)
            return;

        // _time also runs in Off and On. It is rezeroed at each SwitchTime boundary and is zeroed
        // or mirrored again on each flip.
        _time += Time.deltaTime;
        if (_time > SwitchTime)
        {
            _time = 0.0f;

            switch (_state)
            {
                case PowerUpSwitchState.Off:
                case PowerUpSwitchState.On:
                    //nothing
                    break;
                case PowerUpSwitchState.SwitchingOn:
                    _state = PowerUpSwitchState.On;
                    break;
                case PowerUpSwitchState.SwitchingOff:
                    _state = PowerUpSwitchState.Off;
                    break;
            }
        }

        switch (_state)
        {
            case PowerUpSwitchState.Off:
                _switch.localRotation = Quaternion.Euler(new Vector3(45, 0, 0));
                break;
            case PowerUpSwitchState.SwitchingOn:
                // Eases with a quarter sine from 45° to -45°. At _time 1 s: sin(π/4)≈0.707, giving
                // about -18.6°.
                float angle = Mathf.Sin(_time / SwitchTime * Mathf.PI * 0.5f);
                _switch.localRotation = Quaternion.Euler(new Vector3(45.0f - angle * 90.0f, 0, 0));
                break;
            case PowerUpSwitchState.On:
                _switch.localRotation = Quaternion.Euler(new Vector3(-45, 0, 0));
                break;
            case PowerUpSwitchState.SwitchingOff:
                float angle2 = Mathf.Sin((SwitchTime - _time) / SwitchTime * Mathf.PI * 0.5f);
                _switch.localRotation = Quaternion.Euler(new Vector3(45.0f - angle2 * 90.0f, 0, 0));
                break;
        }
    }
}
