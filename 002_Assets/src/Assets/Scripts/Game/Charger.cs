/*
 * A charger that can be overcharged to blow up the IChargeable on it. The overcharge option (GUI
 * button, ActionEnabled and active-object highlight) is offered only while a catcher is present
 * and the charger is powered, unbroken, not already overcharging and allowed to overcharge.
 * UpdateOvercharge re-checks these conditions whenever IsPowered or ChargingCatcher changes
 * through its setter and after Overcharge or deserialization. Clicking the button hands this
 * action to the active Sellerio, and the DoAction override starts the overcharge. Update then runs
 * the timer, and once overchargeTime passes the charger breaks, stops charging and throws the
 * catcher's ragdoll apart.
 */
using UnityEngine;

public class Charger : GameAction, IPowered {
    [SerializeThis]
    private bool _powered = false;

    [SerializeField]
    [SerializeThis]
    private bool charging = false;

    [SerializeThis]
    private IChargeable chargingCatcher = null;

    [SerializeThis]
    private bool _broken = false;

    [SerializeThis]
    private bool _overcharging = false;

    [SerializeThis]
    private float _overchargingTime = 0f;

    public AudioSource OverchargeAudioSource;
    public AudioSource ChargingAudioSource;
    
    public bool BrokenFromStart = false;

    public bool PoweredFromStart = true;

    [SerializeField]
    private float explosionForce = 100f;

    [SerializeField]
    private float overchargeTime = 4f;

    private RandomParticleBurstEmiter[] _particlesContinuous = null;
    private RandomParticleBurstEmiter[] _particlesOvercharging = null;

    private ParticleSystem[] _particlesBroken = null;

    [SerializeField]
    private bool allowOvercharge = true;

    private Assets.Scripts.Game.GUIButtonObject _guiButtonObject = null;

    private ActiveObject activeObject = null;
    
    /// <summary>
    /// Setting the property re-checks the overcharge offer; Awake writes the field directly and
    /// skips this.
    /// </summary>
    public bool IsPowered {
        get { return this._powered; }
        set { 
            _powered = value;
            UpdateOvercharge();
        }
    }

    /// <summary>
    /// Play or stop runs on every assignment, even an unchanged one, so setting true twice restarts
    /// the sound; the emitters refresh only on a real change.
    /// </summary>
    public bool Charging {
        get { return this.charging; }
        set {
            if (value && ChargingAudioSource != null)
            {
                ChargingAudioSource.Play();
            }
            else if (!value && ChargingAudioSource != null)
            {
                ChargingAudioSource.Stop();
            }
            if (charging != value) {
                charging = value;
                UpdateEmitters();
            }
        }
    }

    public IChargeable ChargingCatcher
    {
        get
        {
            return chargingCatcher;
        }
        set
        {
            // Only a different catcher triggers a re-check of the overcharge offer.
            if(chargingCatcher != value)
            {
                chargingCatcher = value;
                UpdateOvercharge();
            }
        }
    }

    public bool IsBroken
    {
        get
        {
            return this._broken;
        }
    }

    public bool AllowOvercharge
    {
        get
        {
            return allowOvercharge;
        }
    }

    public override bool MoveToActionInStealth
    {
        get
        {
            return true;
        }
    }

    #region constructor

    protected override void Awake() {
        base.Awake();
        _particlesContinuous = FindChildRecursive("ParticlesContinuous").GetAllComponentsInChildren<RandomParticleBurstEmiter>();
        _particlesOvercharging = FindChildRecursive("ParticlesOvercharging").GetAllComponentsInChildren<RandomParticleBurstEmiter>();
        _particlesBroken = FindChildRecursive("ParticlesBroken").GetAllComponentsInChildren<ParticleSystem>();

        _guiButtonObject = GetComponentInChildren<Assets.Scripts.Game.GUIButtonObject>();
        _guiButtonObject.OnClicked += GUIButtonObjectClicked;

        activeObject = GetComponentInChildren<ActiveObject>();

        // On load the saved broken and powered values are kept, and OnDeserialized refreshes the
        // emitters and the offer instead.
        if (this.IsBeingDeserialized())
        {
            return;
        }

        _broken = this.BrokenFromStart;
        _powered = this.PoweredFromStart;

        this.UpdateEmitters();
    }

    private void Start()
    {
        if (this.IsBeingDeserialized())
        {
            return;
        }
        // On a fresh level the button and highlight start hidden; UpdateOvercharge shows them once
        // a catcher arrives.
        this.DisableOvercharge();
    }

    protected override void OnDeserialized()
    {
        base.OnDeserialized();
        this.UpdateEmitters();
        this.UpdateOvercharge();
    }
    #endregion

    /// <summary>
    /// Acts with actual game object selected by one click
    /// </summary>
    private void GUIButtonObjectClicked(object sender, System.EventArgs e)
    {
        // A broken charger or a disabled action ignores clicks; without an active Sellerio there
        // is no one to perform the action.
        if (_broken || !ActionEnabled) {
            return;
        }

        if (Singleton<GameManager>.Instance.ActiveSellerio == null) {
            return;
        }

        Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
    }
    
    #region Fire actions

    /// <summary>
    /// Do charger overcharge process
    /// </summary>
    protected void Overcharge() {
        if (OverchargeAudioSource != null)
        {
            OverchargeAudioSource.Play();
        }
        // Setting _overcharging makes the following UpdateOvercharge hide the button, so the
        // overcharge cannot start twice; zeroing the time starts the countdown fresh.
        _overcharging = true;
        _overchargingTime = 0f;
        UpdateEmitters();
        this.UpdateOvercharge();
    }

    protected void BlowUp() {
        // Without a catcher nothing is thrown, although Update has already marked the charger
        // broken.
        if (chargingCatcher == null) {
            return;
        }
        chargingCatcher.RagdollSwitcher.Ragdoll = true;

        Rigidbody[] rigidbodies = chargingCatcher.RagdollSwitcher.RagdollModel.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rigidBody in rigidbodies) {
            // Each ragdoll body gets an impulse from the charger's position with radius 2 and no
            // upward modifier.
            rigidBody.AddExplosionForce(explosionForce, CachedTransform.position, 2f, 0, ForceMode.Impulse);
        }
    }

    #endregion

    #region overcharging
    /// <summary>
    /// Update overcharge
    /// </summary>
    protected void UpdateOvercharge() {
        // All five conditions must hold; any single one failing hides the button and turns the
        // highlight off.
        if (this.chargingCatcher != null && this._powered && !this._broken && !this._overcharging && this.allowOvercharge)
        {
            this.EnableOvercharge();
        }
        else
        {
            this.DisableOvercharge();
        }
    }

    protected void EnableOvercharge()
    {
        this.ActionEnabled = true;
        this._guiButtonObject.gameObject.SetActive(true);
        this.activeObject.TurnOn(true);
    }

    protected void DisableOvercharge()
    {
        this.ActionEnabled = false;
        this._guiButtonObject.gameObject.SetActive(false);
        this.activeObject.TurnOff();
    }

    public override void DoAction() {
        Overcharge();
    }
    #endregion

    protected void UpdateEmitters() {
        foreach (RandomParticleBurstEmiter emitter in _particlesContinuous) {
            emitter.IsEnabled = true;
        }
        foreach (RandomParticleBurstEmiter emitter in _particlesOvercharging) {
            // Overcharge particles run only while overcharging on an intact charger; the broken
            // effect emits both during the overcharge and after breaking.
            emitter.IsEnabled = _overcharging && !IsBroken;
        }

        foreach (var particle in _particlesBroken) {
            particle.enableEmission = _overcharging || IsBroken;
        }
    }

    private void Update() {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        // While unpowered the timer is paused, not reset, so restoring power resumes an overcharge
        // where it stopped.
        if (IsBroken) {
            return;
        }
        if (!IsPowered) {
            return;
        }

        if (_overcharging) {
            _overchargingTime += Time.deltaTime;
            // With the default overchargeTime of 4, the charger breaks on the first frame after 4
            // seconds of powered overcharging.
            if (_overchargingTime > overchargeTime) {
                _broken = true;
                _overcharging = false;
                Charging = false;
                UpdateEmitters();
                BlowUp();
            }
        }

        foreach (var particleOvercharge in _particlesOvercharging) {
            // The burst multiplier ramps from 0 up to 7.5 across the overcharge; for example, 2 of
            // 4 seconds gives 3.75, and before any overcharge it stays 0.
            particleOvercharge.Multiplier = _overchargingTime / overchargeTime * 7.5f;
        }
    }
}
