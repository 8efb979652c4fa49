/*
 * Drives the overseer's animator flags, order timing and pausing. Each animator setter also stores
 * its value in a saved field, which OnDeserialized replays into the Animator after a load.
 * GiveOrders starts a 2.5-second window; once it passes, Update calls Terminal.ProcessOrder once
 * and clears the give-order flag. Pausing only switches the AI controller off. LaserParticles
 * shows or hides one of three particle objects chosen by index.
 */
using AISystem.States;

using UnityEngine;

public class OverseerAI : GameBaseBehaviour, IPausableEnemy
{
    [SerializeThis]
    private bool paused = false;

    public Animator Animator { get; private set; }
    public AIRuntimeController AIController { get; private set; }
    public FlyMovement Movement { get; private set; }

    public SuperTerminal Terminal;
    public ParticleSystem TazerParticleSystem;
    public ParticleSystem LeftTentacleParticleSystem;
    public ParticleSystem RightTentacleParticleSystem;

    /// <summary>
    /// Not saved with the level, unlike the animator fields.
    /// </summary>
    private float _givingOrdersTime;

    private int AnimVarTerminalIdleType { get; set; }
    private int AnimVarGiveOrder { get; set; }
    private int AnimVarChaseSellerio { get; set; }
    private int AnimVarChaseSellerioType { get; set; }

    [SerializeThis]
    private int animTerminalIdleType;
    public int AnimTerminalIdleType
    {
        get { return animTerminalIdleType; }
        set
        {
            animTerminalIdleType = value;
            Animator.SetInteger(AnimVarTerminalIdleType, value);
        }
    }

    [SerializeThis]
    private bool animGiveOrder;
    public bool AnimGiveOrder
    {
        get { return animGiveOrder; }
        set
        {
            animGiveOrder = value;
            Animator.SetBool(AnimVarGiveOrder, value);
        }
    }

    [SerializeThis]
    private bool animChaseSellerio;
    public bool AnimChaseSellerio
    {
        get { return animChaseSellerio; }
        set
        {
            animChaseSellerio = value;
            Animator.SetBool(AnimVarChaseSellerio, value);
        }
    }

    [SerializeThis]
    private int animChaseSellerioType;
    public int AnimChaseSellerioType
    {
        get { return animChaseSellerioType; }
        set
        {
            animChaseSellerioType = value;
            Animator.SetInteger(AnimVarChaseSellerioType, value);
        }
    }

    public bool Paused
    {
        get { return paused; }
        set
        {
            if(paused == value)
                return;
            paused = value;
            OnPauseChanged();
        }
    }

    protected void OnDeserialized()
    {
        Animator.SetInteger(AnimVarTerminalIdleType, animTerminalIdleType);
        Animator.SetBool(AnimVarGiveOrder, animGiveOrder);
        Animator.SetBool(AnimVarChaseSellerio, animChaseSellerio);
        Animator.SetInteger(AnimVarChaseSellerioType, animChaseSellerioType);
    }

    protected override void Awake()
    {
        base.Awake();

        Animator = GetComponentInChildren<Animator>();
        AIController = GetComponent<AIRuntimeController>();
        Movement = GetComponent<FlyMovement>();

        AnimVarTerminalIdleType = Animator.StringToHash("TerminalIdleType");
        AnimVarGiveOrder = Animator.StringToHash("GiveOrder");
        AnimVarChaseSellerio = Animator.StringToHash("ChaseSellerio");
        AnimVarChaseSellerioType = Animator.StringToHash("ChaseSellerioType");
    }

    protected virtual void Start()
    {
        // Registered unconditionally; IsPausable always reports true and ignores any value it is
        // given.
        GameManager.Instance.RegisterPausableEnemy(this);
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void Update()
    {
        if (LevelSerializer.IsDeserializing)
            return;

        if(Paused) return;

        // While paused, Update returns early, so the order window stops counting.
        if(animGiveOrder)
        {
            _givingOrdersTime += Time.deltaTime;
            // The check is strict: the order goes out on the first frame after more than 2.5
            // seconds.
            if(_givingOrdersTime > 2.5f)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Overseer has given order");
                Terminal.ProcessOrder();
                // Clearing the flag stops the timer, so each GiveOrders call produces only one
                // ProcessOrder call.
                AnimGiveOrder = false;
            }
        }
    }

    private void OnPauseChanged()
    {
        // The Animator and FlyMovement keep running while paused; only the AI controller is
        // disabled.
        AIController.enabled = !Paused;
    }

    public void GiveOrders()
    {
        AnimGiveOrder = true;
        // Calling this again during the window restarts the 2.5-second count from zero.
        _givingOrdersTime = 0;
    }
            
    #region IPausableEnemy
    public bool IsPausable { 
        get
        {
            return true;
        }
        set
        {
        }
    }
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
    /// Index 1 is the taser, 2 the left tentacle and 3 the right tentacle. Other indexes, and
    /// particle systems that are not assigned, are ignored.
    /// </summary>
    public void LaserParticles(int particlesIndex, bool visible)
    {
        if (particlesIndex == 1 && TazerParticleSystem != null) 
            TazerParticleSystem.gameObject.SetActive(visible);
        if (particlesIndex == 2 && LeftTentacleParticleSystem != null)
            LeftTentacleParticleSystem.gameObject.SetActive(visible);
        if (particlesIndex == 3 && RightTentacleParticleSystem != null)
            RightTentacleParticleSystem.gameObject.SetActive(visible);
    }
}
