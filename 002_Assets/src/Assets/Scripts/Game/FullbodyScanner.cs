/*
 * Drives a scanning station with a saving message. A click on the child GUIButtonObject has the
 * active Sellerio perform this action. DoAction fires the optional pre-scan trigger, shows the
 * saving pager message, disables the station if it is single-use, starts the scan animation and
 * arcs audio, and sends an analytics event. Update then fades the shader light on two arc
 * materials and follows the Animator's Scanning state, raising ScannerLocked once at 40% and
 * ScanComplete at the end. The enabled state is serialized and reapplied by Init, which runs from
 * Awake for fresh objects and from OnDeserialized for loaded ones.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Events;
using Assets.Scripts.Game;
using Assets.Scripts.Managers;
using UnityEngine;
using Object = UnityEngine.Object;

public class FullbodyScanner : GameAction
{
    public TriggerHelper Detector;
    public bool SingleUse;
    public Triggerable BeforeScanTrigger;
    public int BeforeScanTriggerState;
    public AudioSource FullbodyScannerArcsAudio;

    public event EventHandler ScannerLocked;
    public event EventHandler ScanComplete;
    
    /// <summary>
    /// Saved with the level. Change it through IsEnabled so that ActionEnabled and the child active
    /// objects stay in step.
    /// </summary>
    [SerializeThis]
    private bool _isEnabled = true;

    public Animator Animator { get; private set; }
    public bool IsEnabled
    {
        get { return _isEnabled; }

        set
        {
            // ActionEnabled always mirrors the flag, and every child ActiveObject is switched on
            // or off to match.
            _isEnabled = value;
            ActionEnabled = _isEnabled;

            if (_isEnabled)
            {
                for (int i = 0; i < _activeObjects.Length; i++)
                {
                    _activeObjects[i].TurnOn(true);
                }
            }
            else
            {
                for (int i = 0; i < _activeObjects.Length; i++)
                {
                    _activeObjects[i].TurnOff();
                }
            }
        }
    }

    /// <summary>
    /// Index 0 is the Arc child's material and index 1 is Arc2's; the glow values stored from index
    /// 0 are used for both.
    /// </summary>
    private Material[] _materials = new Material[2];

    private bool _animating;
    private AnimatedUVs _animatedUVs;
    private Color _color;
    [SerializeThis]
    private bool scannerLockedCalled;
    private float _spotRange;
    private float _time;
    
    private GUIButtonObject _guiButtonObject;

    private ActiveObject[] _activeObjects;

    private int AnimVarScanNow;

    private int AnimStateScanning;

    /// <summary>
    /// True from SetTrigger until the Animator is first seen in the Scanning state.
    /// </summary>
    private bool waitingForScanning;

    /// <summary>
    /// An optional scene object named MovementMarker; its particle system is stopped on each
    /// accepted click.
    /// </summary>
    private GameObject _movementMarker;

    private ParticleSystem _movementParticleSystem;

    protected override void Awake()
    {
        base.Awake();

        Detector.TriggerEnter += detectorTriggerEnter;

        _animatedUVs = GetComponentInChildren<AnimatedUVs>();

        _guiButtonObject = GetComponentInChildren<GUIButtonObject>();
        _guiButtonObject.OnClicked += GUIButtonObjectOnOnClicked;
        
        _activeObjects = GetComponentsInChildren<ActiveObject> ();

        // Animation
        Animator = GetComponentInChildren<Animator>();
        
        AnimVarScanNow = Animator.StringToHash("ScanNow");

        AnimStateScanning = Animator.StringToHash("Base Layer.Scanning");

        //movement tutorial marker
        _movementMarker = GameObject.Find("MovementMarker");
        if( _movementMarker!=null )
        {
            _movementParticleSystem = _movementMarker.gameObject.GetComponentInChildren<ParticleSystem>();
        }

        // Materials
        _materials[0] = FindChildRecursive(CachedTransform, "Arc")
            .FindChild("cylinder")
            .FindChild("Cylinder")
            .renderer.material;
        _materials[1] = FindChildRecursive(CachedTransform, "Arc2")
            .FindChild("cylinder")
            .FindChild("Cylinder")
            .renderer.material;

        // The original glow colour and spot range are read before both materials are blacked out;
        // Update scales these stored values, so they must be captured first.
        _color = _materials[0].GetColor("_LightColor");
        _spotRange = _materials[0].GetFloat("_SpotRange");

        for (int i = 0; i < _materials.Length; i++)
        {
            _materials[i].SetColor("_LightColor", new Color(0f, 0f, 0f));
            _materials[i].SetFloat("_SpotRange", 0f);
        }

        // A loading object skips Init here; OnDeserialized runs it once the saved _isEnabled is
        // back.
        if (this.IsBeingDeserialized()) return;
        Init();
    }

    private void detectorTriggerEnter(TriggerHelper sender, Collider other)
    {
        var rb = other.attachedRigidbody;
        if (rb == null) return;

        var sellerio = rb.GetComponent<Sellerio>();
        sellerio = null;
        if (sellerio) return;

        if (BeforeScanTrigger != null &&
            BeforeScanTrigger.TriggerEnabled)
        {
            BeforeScanTrigger.Trigger(BeforeScanTriggerState, null);
        }

        if (SingleUse)
        {
            Detector.gameObject.SetActive(false);
        }
    }

    protected override void OnDeserialized()
    {
        base.OnDeserialized();

        Init();
    }
    
    /// <summary>
    /// A disabled station turns off its active objects and resets the animated UV offset to zero;
    /// in every case ActionEnabled mirrors _isEnabled.
    /// </summary>
    private void Init()
    {
        if (!_isEnabled)
        {
            for (int i = 0; i < _activeObjects.Length; i++)
            {
                _activeObjects[i].TurnOff();
            }

            _animatedUVs.uvOffset = Vector2.zero;
            _animatedUVs.UpdateTextureOffset();
        }

        ActionEnabled = _isEnabled;
    }

    private void GUIButtonObjectOnOnClicked(object sender, EventArgs eventArgs)
    {
        // Clicks are ignored while the station is disabled or when there is no active Sellerio.
        if (!_isEnabled ||
            !ActionEnabled)
        {
            return;
        }

        if (GameManager.Instance.ActiveSellerio == null)
        {
            return;
        }

        GameManager.Instance.ActiveSellerio.DoAction(this);
        
        if( _movementParticleSystem != null )
        {
            _movementParticleSystem.Stop();
        }
    }

    private void AnimationEventsOnScanComplete(object sender, EventArgs eventArgs)
    {
        _animating = false;
        _time = 0f;

        for (int i = 0; i < _materials.Length; i++)
        {
            _materials[i].SetColor("_LightColor", new Color(0f, 0f, 0f));
            _materials[i].SetFloat("_SpotRange", 0f);
        }
    }

    private void StartScanAnimation()
    {
        // Resets the per-scan state: Update fades from time 0, waits for the Animator to reach
        // Scanning, and may raise ScannerLocked again.
        Animator.SetTrigger(AnimVarScanNow);
        _animating = true;
        _time = 0f;
        scannerLockedCalled = false;
        waitingForScanning = true;
    }

    public override void DoAction()
    {
        if (BeforeScanTrigger != null &&
            BeforeScanTrigger.TriggerEnabled)
        {
            BeforeScanTrigger.Trigger(BeforeScanTriggerState, null);
        }
        EventManager.FireEvent(new PagerMessageEvent(this)
        {
            Message = "\n" + Language.Get("GAME_Saving") + "\n",
            TimeOut = 2,
            DisableAnimation = true,
            MessageType = PagerMessageType.GameSaved
        });

        // A single-use station disables itself before scanning, starts a one-time UV animation
        // with Vector2.zero and 2.5, and turns its active objects off.
        if (SingleUse)
        {
            _isEnabled = false;
            ActionEnabled = _isEnabled;
            _animatedUVs.StartOneTimeAnimation(Vector2.zero, 2.5f);
            
            for (int i = 0; i < _activeObjects.Length; i++)
            {
                _activeObjects[i].TurnOff();
            }
        }

        StartScanAnimation();
        FullbodyScannerArcsAudio.Play();

        // The level is reported 1-based: a CurrentLevelIndex of 0 is sent as "1".
        EventManager.FireEvent(new EventSendAnalyticsEvent(this, ServicesManager.AnalyticsEvent.Game_Saved,
            new Dictionary<string, object> {{"Level", string.Empty + (GameManager.Instance.CurrentLevelIndex + 1)}}));
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing) return;

        if (!_animating)
        {
            return;
        }

        _time += Time.deltaTime;

        // percent = sin(pi*t/2) rises from 0 at t = 0 to 1 at t = 1 s and falls back to 0 at t = 2
        // s. The colour scales by percent^4 and the spot range by 1-(1-percent)^2. At t = 0.5 s,
        // percent is 0.707, the colour scale is 0.25 and the range scale is about 0.91.
        float percent = (float) Math.Sin(Math.PI*(_time/2));


        float pow = (float) Math.Pow(percent, 4);
        float time = 1 - percent;
        time = time*time;
        time = 1 - time;

        for (int i = 0; i < _materials.Length; i++)
        {
            _materials[i].SetColor("_LightColor", _color*pow);
            _materials[i].SetFloat("_SpotRange", _spotRange*time);
        }

        AnimatorStateInfo animatorStateInfo = Animator.GetCurrentAnimatorStateInfo(0);

        //we need to do this because we can't ensure that the animation has advanced 1 frame after we call Animator.SetTrigger()
        if (waitingForScanning)
        {
            if (animatorStateInfo.nameHash != AnimStateScanning)
            {
                return;
            }

            waitingForScanning = false;
        }

        // ScannerLocked fires once, when the Scanning state passes 40% of its normalized time.
        if (!scannerLockedCalled && (animatorStateInfo.nameHash == AnimStateScanning) && (animatorStateInfo.normalizedTime >= 0.4f))
        {
            scannerLockedCalled = true;
            OnScannerLocked();
        }

        // The scan ends at 99% of Scanning, or as soon as the Animator leaves that state; the glow
        // returns to black and ScanComplete is raised even if ScannerLocked never fired.
        if (((animatorStateInfo.nameHash == AnimStateScanning) && (animatorStateInfo.normalizedTime >= 0.99f)) || (animatorStateInfo.nameHash != AnimStateScanning))
        {
            _animating = false;
            _time = 0f;

            for (int i = 0; i < _materials.Length; i++)
            {
                _materials[i].SetColor("_LightColor", new Color(0f, 0f, 0f));
                _materials[i].SetFloat("_SpotRange", 0f);
            }

            OnScanComplete();
        }
    }

    private void OnScannerLocked()
    {
        if (ScannerLocked != null)
        {
            ScannerLocked(this, EventArgs.Empty);
        }
    }

    private void OnScanComplete()
    {
        if (ScanComplete != null)
        {
            ScanComplete(this, EventArgs.Empty);
        }
    }
}
