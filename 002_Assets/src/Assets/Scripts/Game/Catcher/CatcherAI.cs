/*
 * Holds one catcher robot's settings and live state (waypoints, speeds, alarm flags, charger
 * paths, sounds, animator flags) for AI states to read and write through its properties. Each
 * frame Update reads the detection rate from SellerioDetection, picks up or drops Intruder, fires
 * the matching alarm events, drives the blinking light cone and keeps LastIntruderPos current.
 * Alarm events from EventManager set or clear Alarmed. Awake and Start skip their defaults while
 * the object is being deserialized, and OnDeserialized then pushes the restored fields back into
 * the Animator and the pause registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AISystem.States;
using AISystem.States.CatcherStates;
using UnityEngine;
using Object=UnityEngine.Object;
using Random=UnityEngine.Random;
using Renderer = UnityEngine.Renderer;

public class CatcherAI : GameBaseBehaviour, IDestroyableEnemy,IPausableEnemy, IChargeable, ICanFollowPath, ITeslaDestroyable
{
    public TimedWaypoint[] Waypoints;
    /// <summary>
    /// IntruderFound resets CurWP to -1 only when this array has entries.
    /// </summary>
    public TimedWaypoint[] AlarmWaypoints;

    [SerializeThis] private bool paused = false;
    [SerializeThis] public bool PatrolOnce;
    [SerializeThis] public bool GuardAtLastWaypoint;
    /// <summary>
    /// Exposed through PatrolCounter; nothing in this class changes it.
    /// </summary>
    [SerializeThis] private int patrolCounter = 0;

    public float DefaultGuardTime = 6.0f;
    /// <summary>
    /// Read by CatcherPatrolPhrases: when false, the robot stays silent in the GuardPosition state.
    /// </summary>
    public bool TalkWhileGuarding = true;

    /// <summary>
    /// что делает робот по умолчанию (переключается в режим слежки по особому условию): true - патруль, false - стоит на месте
    ///</summary>
    [SerializeThis] public bool Patrol = true;

    [SerializeField, SerializeThis] private bool canPatrol = true;
    public bool CanPatrol
    {
        get { return canPatrol; }
        set { canPatrol = value; }
    }
    /// <summary>
    /// что делает робот после реакции на тревогу (но лучше б в редакторе не правили)
    ///</summary>
    [SerializeThis] public bool PatrolAfterAlarm = true;

    public int PatrolCounter
    {
        get { return patrolCounter; }
        set { patrolCounter = value; }
    }

    /// <summary>
    /// Decides whether Start and OnDeserialized register the robot with GameManager as pausable;
    /// IsPausable also registers or unregisters it when changed at runtime.
    /// </summary>
    [SerializeField] [SerializeThis] private bool Pausable = true;

    public bool Paused
    {
        get { return paused; }
        set
        {
            // Returning on an unchanged value keeps OnPauseChanged from running twice for the same
            // state.
            if (paused == value) return;
            paused = value;
            OnPauseChanged();
        }
    }
    public bool IsPausable
    {
        get { return Pausable; }
        set
        {
            // The equality check keeps a repeated assignment from registering or unregistering the
            // robot twice.
            if (Pausable == value) return;
            Pausable = value;
            if (Pausable)
                GameManager.Instance.RegisterPausableEnemy(this);
            else
                GameManager.Instance.UnregisterPausableEnemy(this);
        }
    }

    [SerializeField] private float walkSpeed = .9f;
    public float WalkSpeed { get { return walkSpeed; } }

    [SerializeField] private float runSpeed = 1.8f;
    public float RunSpeed { get { return runSpeed; } }

    /// <summary>
    /// должен ли робот реагировать на сработавшую сигнализацию
    ///</summary>
    [SerializeThis] public bool ReactToAlarm = true;

    public CharacterMovement Movement { get; private set; }
    public CharacterRotation Rotation { get; private set; }

    public Animator Animator { get; private set; }
    public SellerioDetection SellerioDetector { get; private set; }
    public AIRuntimeController AIController { get; private set; }
    public CatcherAIEventsReceiver AnimationEvents { get; private set; }
    public RagdollSwitcher RagdollSwitcher { get; private set; }

    public ColorBlinking LightConeBlinking { get; private set; }

    [SerializeField] private Charger useCharger;
    public Charger UseCharger { get { return useCharger; } }
    [SerializeField] private bool startCharging;
    public bool StartCharging { get { return startCharging; } }
    [SerializeField] private float chargeTime;
    public float ChargeTime { get { return chargeTime; } }
    [SerializeField] private int patrolsBetweenCharges;
    public int PatrolsBetweenCharges { get { return patrolsBetweenCharges; } }

    [SerializeField]
    private MovePathStep[] pathToCharger;
    public MovePathStep[] PathToCharger { get { return pathToCharger; } }
    [SerializeField]
    private MovePathStep[] pathFromCharger;
    public MovePathStep[] PathFromCharger { get { return pathFromCharger; } }

    /// <summary>
    /// Unlike pathToCharger and pathFromCharger, this list is saved with the level, so a path built
    /// at runtime survives a load.
    /// </summary>
    [SerializeThis]
    private List<PathStepVector> chargerPath;

    public List<PathStepVector> ChargerPath { get { return chargerPath; } set { chargerPath = value; } }

    [SerializeField] private GameObject eyeLight;
    /// <summary>
    /// eyeLight is optional; when it is missing, the sight methods do nothing and
    /// CatcherPatrolPhrases treats the robot as able to see.
    /// </summary>
    public void DisableSight()
    {
        if (eyeLight != null)
            eyeLight.SetActive(false);
    }

    public void EnableSight()
    {
        if (eyeLight != null)
            eyeLight.SetActive(true);
    }

    [SerializeField] private AudioSource audioLaughterEvil;
    public AudioSource AudioLaughterEvil { get { return audioLaughterEvil; } }
    [SerializeField] private AudioSource audioFootsteps;
    public AudioSource AudioFootsteps { get { return audioFootsteps; } }
    [SerializeField] private AudioSource audioHey;
    public AudioSource AudioHey { get { return audioHey; } }
    [SerializeField] private AudioSource audioIdle;
    public AudioSource AudioIdle { get { return audioIdle; } }
    [SerializeField] private AudioSource audioTaser;
    public AudioSource AudioTaser { get { return audioTaser; } }
    [SerializeField] private AudioSource[] commonPhrases;
    public AudioSource[] CommonPhrases { get { return commonPhrases; } set { commonPhrases = value; } }

    [SerializeThis]
    private bool alarmed = false;
    public bool Alarmed
    {
        get { return alarmed; }
        set { alarmed = value; }
    }

    [SerializeThis]
    private bool lockedInCharger;

    public bool LockedInCharger
    {
        get { return lockedInCharger; }
        set { lockedInCharger = value; }
    }

    [SerializeThis]
    private float currentSpeed;
    public float CurrentSpeed
    {
        get { return currentSpeed; }
        set
        {
            // The setter pushes every new value into Movement.MoveSpeed, so speed should be
            // changed here and not on Movement directly.
            if (currentSpeed == value) return;
            currentSpeed = value;
            Movement.MoveSpeed = currentSpeed;
        }
    }

    [SerializeThis]
    private Sellerio intruder;
    public Sellerio Intruder
    {
        get { return intruder; }
        // Only Update assigns the intruder, from the detection rate.
        private set { intruder = value; }
    }

    [SerializeThis]
    private int curWP = 0;
    public int CurWP
    {
        get { return curWP; }
        set { curWP = value; }
    }

    [SerializeThis]
    private Vector3 alarmPosition;
    public Vector3 AlarmPosition
    {
        get { return alarmPosition; }
        private set { alarmPosition = value; }
    }

    [SerializeThis]
    private Vector3 lastIntruderPos;
    public Vector3 LastIntruderPos
    {
        get { return lastIntruderPos; }
        set { lastIntruderPos = value; }
    }

    [SerializeThis]
    private bool running;
    public bool Running
    {
        get { return running; }
        set
        {
            if (running == value) return;
            running = value;
            // A change of Running immediately retargets both the move speed and the animator blend
            // value.
            UpdateCurrentSpeed();
        }
    }

    [SerializeThis]
    private bool isStunned = false;
    public bool IsStunned
    {
        get { return isStunned; }
        // DestroyByTesla is the only code here that sets this, and it only ever sets it to true.
        private set
        {
            isStunned = value;
        }
    }

    #region Animation

    /// <summary>
    /// Animator parameter hashes, filled once in Awake with Animator.StringToHash.
    /// </summary>
    private int AnimVarSpeed { get; set; }
    private int AnimVarMoving { get; set; }
    private int AnimVarGuard { get; set; }
    private int AnimVarCapture { get; set; }
    private int AnimVarCharging { get; set; }
    private int AnimVarStunned { get; set; }

    [SerializeThis]
    private float animSpeed;
    public float AnimSpeed
    {
        get { return animSpeed; }
        set
        {
            // The value is kept in a saved field as well as sent to the Animator, so
            // OnDeserialized can replay it after a load.
            animSpeed = value;
            Animator.SetFloat(AnimVarSpeed, value);
        }
    }

    [SerializeThis]
    private bool animMoving;
    public bool AnimMoving
    {
        get { return animMoving; }
        set
        {
            animMoving = value;
            Animator.SetBool(AnimVarMoving, value);
        }
    }

    [SerializeThis]
    private bool animGuard;
    public bool AnimGuard
    {
        get { return animGuard; }
        set
        {
            animGuard = value;
            Animator.SetBool(AnimVarGuard, value);
        }
    }

    [SerializeThis]
    private bool animCapture;
    public bool AnimCapture
    {
        get { return animCapture; }
        set
        {
            animCapture = value;
            Animator.SetBool(AnimVarCapture, value);
        }
    }

    [SerializeThis]
    bool animCharging;
    public bool AnimCharging
    {
        get { return animCharging; }
        set
        {
            animCharging = value;
            Animator.SetBool(AnimVarCharging, value);
        }
    }

    [SerializeThis]
    private bool animStunned;
    public bool AnimStunned
    {
        get { return animStunned; }
        set
        {
            animStunned = value;
            Animator.SetBool(AnimVarStunned, value);
        }
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Does the wiring that Awake and Start skip during deserialization: pausable registration, the
    /// replay of all six animator parameters and a restart of the phrase coroutine.
    /// </summary>
    protected void OnDeserialized()
    {
        if (Pausable)
            GameManager.Instance.RegisterPausableEnemy(this);

        Animator.SetFloat(AnimVarSpeed, animSpeed);
        Animator.SetBool(AnimVarMoving, animMoving);
        Animator.SetBool(AnimVarGuard, animGuard);
        Animator.SetBool(AnimVarCapture, animCapture);
        Animator.SetBool(AnimVarCharging, animCharging);
        Animator.SetBool(AnimVarStunned, animStunned);
        // The restored paused field bypasses the Paused setter, so the freeze has to be reapplied
        // here by hand.
        if (paused) OnPauseChanged();

        StartCoroutine(CatcherPatrolPhrases());
    }

    /// <summary>
    /// Maps Running to a speed and normalizes it for the animator: with walk 0.9 and run 1.8,
    /// running gives speed 1.8 and AnimSpeed (1.8-0.9)/(1.8-0.9) = 1, while walking gives AnimSpeed
    /// 0. It does nothing outside play mode.
    /// </summary>
    private void UpdateCurrentSpeed()
    {
        if (!Application.isPlaying) return;
        float speed = Running ? RunSpeed : WalkSpeed;
        CurrentSpeed = speed;
        AnimSpeed = (speed - WalkSpeed) / (RunSpeed - WalkSpeed);
    }
    #endregion

    #region Events
    protected override void Awake()
    {
        base.Awake();

        Movement = GetComponent<CharacterMovement>();
        Rotation = GetComponent<CharacterRotation>();
        Animator = GetComponentInChildren<Animator>();
        SellerioDetector = GetComponent<SellerioDetection>();
        AIController = GetComponent<AIRuntimeController>();
        AnimationEvents = GetComponentInChildren<CatcherAIEventsReceiver>();
        RagdollSwitcher = GetComponent<RagdollSwitcher>();
        LightConeBlinking = GetComponent<ColorBlinking>();

        AnimVarMoving = Animator.StringToHash("Moving");
        AnimVarSpeed = Animator.StringToHash("Speed");
        AnimVarGuard = Animator.StringToHash("Guard");
        AnimVarCapture = Animator.StringToHash("Capture");
        AnimVarCharging = Animator.StringToHash("Charging");
        AnimVarStunned = Animator.StringToHash("Stunned");

        // On load the saved Alarmed, CurWP and speed must survive, so the fresh-start defaults
        // below are skipped.
        if(this.IsBeingDeserialized())
            return;

        Alarmed = false;
        CurWP = -1;
        CurrentSpeed = WalkSpeed;
    }

    protected virtual void Start()
    {
        // These subscriptions come before the deserialization check, so a loaded robot is hooked
        // up too; the two EventManager ones are removed in OnDestroy.
        EventManager.Register<IntruderFoundAlarmEvent>(IntruderFound);
        EventManager.Register<CancelAlarmEvent>(AlarmCancelled);

        AnimationEvents.Step += AnimationEvents_Step;
        AnimationEvents.Idle += AnimationEvents_Idle;

        RagdollSwitcher.RagdollChanged += RagdollSwitcher_RagdollChanged;

        if (this.IsBeingDeserialized())
            return;

        if (Pausable)
            GameManager.Instance.RegisterPausableEnemy(this);

        StartCoroutine(CatcherPatrolPhrases());
    }

    /// <summary>
    /// Endless loop that waits a random 5 to 11 whole seconds between checks, because the integer
    /// Random.Range excludes its upper bound. When the robot is unpaused, not a ragdoll, can see
    /// and has phrases, it plays one at random while in a patrol-like state.
    /// </summary>
    IEnumerator CatcherPatrolPhrases()
    {
        while (true)
        {
            if (!Paused)
            {
                if(!RagdollSwitcher.Ragdoll)
                {
                    if((eyeLight == null || eyeLight.activeSelf) && CommonPhrases.Length > 0)
                    {
                        if ((AIController.CurrentState is Patrol ||
                            AIController.CurrentState is MoveToLastWaypoint ||
                            (AIController.CurrentState is GuardPosition && this.TalkWhileGuarding) ||
                            AIController.CurrentState is FollowPath))
                        {
                            // The integer Random.Range excludes Length, so the index is always
                            // valid.
                            CommonPhrases[Random.Range(0, CommonPhrases.Length)].Play();
                        }
                    }
                }
            }
            yield return new WaitForSeconds(Random.Range(5, 12));
        }
    }

    /// <summary>
    /// Turning into a ragdoll switches the eye light off; nothing here switches it back on.
    /// </summary>
    void RagdollSwitcher_RagdollChanged(object sender, EventArgs e)
    {
        if (RagdollSwitcher.Ragdoll)
            DisableSight();
    }

    void AnimationEvents_Step(object sender, EventArgs e)
    {
        if (AudioFootsteps != null)
            AudioFootsteps.Play();
    }

    void AnimationEvents_Idle(object sender, EventArgs e)
    {
        if (AudioIdle != null) AudioIdle.Play();
    }
    #endregion

    #region MonoBehaviour methods

    protected virtual void OnDestroy()
    {
        EventManager.Unregister<IntruderFoundAlarmEvent>(IntruderFound);
        EventManager.Unregister<CancelAlarmEvent>(AlarmCancelled);
    }

    protected virtual void Update()
    {
        if (LevelSerializer.IsDeserializing)
            return;

        if (Paused) return;

        // Hysteresis: an intruder is picked up only at rate 1 or above and dropped only at rate 0
        // or below. For example, a rate of 0.5 leaves things as they are, whether or not an
        // intruder is held.
        SellerioDetectionRate detectionRate = SellerioDetector.GetDetectionRate();

        if (Intruder == null)
        {
            if (detectionRate.Rate >= 1.0f)
            {
                Intruder = detectionRate.Sellerio;
                EventManager.FireEvent(new IntruderDetectedAlarmEvent(this, detectionRate.Sellerio.CachedTransform.position));
            }
        }
        else
        {
            if (detectionRate.Rate <= 0.0f)
            {
                Intruder = null;
                // The undetected event carries Vector3.zero instead of a position.
                EventManager.FireEvent(new IntruderUndetectedAlarmEvent(this, Vector3.zero));
            }
            else if (Intruder != detectionRate.Sellerio)
            {
                Intruder = detectionRate.Sellerio;
            }
        }

        // The cone blinks only while detection is building up (TimeRate above 0), no intruder is
        // held yet and the seen Sellerio is followable. Otherwise it is switched off, and
        // IsEnabled is written only when it actually changes.
        if (detectionRate.TimeRate > 0 && Intruder == null && detectionRate.Sellerio != null && detectionRate.Sellerio.IsFollowable)
        {
            if (!LightConeBlinking.IsEnabled)
                LightConeBlinking.IsEnabled = true;
        }
        else
        {
            if (LightConeBlinking.IsEnabled)
                LightConeBlinking.IsEnabled = false;
        }

        // While the intruder is not followable, LastIntruderPos keeps the last position it was
        // seen at.
        if (Intruder != null && Intruder.IsFollowable)
        {
            LastIntruderPos = Intruder.CachedTransform.position;
        }
    }
    #endregion

    #region IDestroyableEnemy

    public void Pause()
    {
        Paused = true;
    }

    public void Unpause()
    {
        Paused = false;
    }

    #endregion

    /// <summary>
    /// The first alarm wins: while Alarmed is set, later alarm positions are ignored until
    /// CancelAlarmEvent clears the flag.
    /// </summary>
    private void IntruderFound(IntruderFoundAlarmEvent data)
    {
        if (!ReactToAlarm || Alarmed)
            return;
        AlarmPosition = data.Position;
        Alarmed = true;
        if (AlarmWaypoints.Length > 0) CurWP = -1;
    }

    private void AlarmCancelled(CancelAlarmEvent data)
    {
        if (!Alarmed) return;
        Alarmed = false;
        // Leaving the alarm overwrites Patrol with PatrolAfterAlarm, so the idle mode from before
        // the alarm is not kept.
        Patrol = PatrolAfterAlarm;
    }

    /// <summary>
    /// When the robot is a ragdoll, the Paused flag changes but the Animator, Movement and AI
    /// controller are left as they are.
    /// </summary>
    private void OnPauseChanged()
    {
        if (RagdollSwitcher.Ragdoll)
            return;
        Animator.speed = (Paused ? 0 : 1);
        Movement.Paused = Paused;
        AIController.enabled = !Paused;
    }

    public void DestroyByTesla()
    {
        IsStunned = true;
    }

    /// <summary>
    /// Explicit interface member that hands path-following code the cached transform from the base
    /// class.
    /// </summary>
    Transform ICanFollowPath.CachedTransform
    {
        get { return CachedTransform; }
    }
}
