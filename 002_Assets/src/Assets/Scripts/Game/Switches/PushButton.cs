/*
 * Implements a clickable button whose ActiveObject child is on only while the button is both
 * enabled and powered, and either setter recomputes this through Resolve. A click passes the
 * button to the active Sellerio's DoAction, and the button's own DoAction runs the base action and
 * then disables a single-use button. Start applies the starting flags on fresh loads, while
 * OnDeserialized only reapplies Resolve.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

public class PushButton : ActionTrigger, IPowered, IEnableable
{
    [SerializeField]
    protected bool SingleUse ;

    private ActiveObject _activeObject;
    private GUIButtonObject _guiButtonObject;
    private GameObject _movementMarker;
    private ParticleSystem _movementParticleSystem;

    [SerializeField]
    protected bool EnabledFromStart = true;

    [SerializeThis]
    private bool _isEnabled = true;
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            _isEnabled = value;
            Resolve();
        }
    }

    public bool PoweredFromStart = true;

    [SerializeThis]
    private bool _isPowered = true;
    public bool IsPowered
    {
        get { return _isPowered; }
        set
        {
            _isPowered = value;
            Resolve();
        }
    }

    /// <summary>
    /// Uses _activeObject from Awake, so neither setter may run before Awake.
    /// </summary>
    protected void Resolve()
    {
        if (IsEnabled && IsPowered)
        {
            _activeObject.TurnOn();
        }
        else
        {
            _activeObject.TurnOff();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _activeObject = GetComponentInChildren<ActiveObject>();
        _guiButtonObject = GetComponentInChildren<GUIButtonObject>();
        _guiButtonObject.OnClicked += GUIButtonObjectClicked;

        _movementMarker = GameObject.Find("MovementMarker");
        if (_movementMarker != null)
        {
            _movementParticleSystem = _movementMarker.gameObject.GetComponentInChildren<ParticleSystem>();
        }


        if (this.IsBeingDeserialized()) return;
    }

    private void Start()
    {
        if (this.IsBeingDeserialized()) return;

        IsEnabled = EnabledFromStart;
        IsPowered = PoweredFromStart;

        Init();
    }

    protected override void OnDeserialized()
    {
        base.OnDeserialized();
        Init();
    }

    private void Init()
    {
        Resolve();
    }

    private void GUIButtonObjectClicked(object sender, EventArgs eventArgs)
    {
        // A click is ignored unless enabled, powered and ActionEnabled all hold and a Sellerio is
        // active.
        if (!IsEnabled || !IsPowered || !ActionEnabled) return;
        if (Singleton<GameManager>.Instance.ActiveSellerio == null) return;
        Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
        if (_movementParticleSystem != null)
        {
            _movementParticleSystem.Stop();
        }
    }

    public override void DoAction()
    {
        base.DoAction();
        // Disabling goes through the setter, so the ActiveObject turns off at once.
        if (SingleUse) IsEnabled = false;
    }
}
