/*
 * Drives the player character: it turns touch swipes, gamepad buttons, clicks and sensor hits into
 * changes of state on the base state machine, while keeping movement speed, collider shape and
 * Animator parameters in step. Input passes through IsControllable, which honours three blocking
 * flags, the ControlFlags mask and a temporary override set during scripted movement. Actions flow
 * from sensor detection into CurrentAction, then through DoAction to the get-to-action state, and
 * finally into ExecuteCurrentAction, which picks the state that performs them. Every Anim*
 * property mirrors one Animator parameter in a serialized field, so OnDeserialized can push the
 * saved values back after a load. Awake must run first, because it resolves the components and
 * parameter hashes that every setter uses.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only CharacterMovement is enforced here; the other components Awake looks up are not required
/// and may be absent.
/// </summary>
[RequireComponent(typeof(CharacterMovement))]
public class Sellerio : BaseMachine<SellerioState>, IAffectable, IScriptedMovementTarget {
	/// <summary>
	/// Time for a full blend between standing and stealth poses, so the per-second rate below is 1
	/// / 0.2 = 5.
	/// </summary>
	private const float StealthModeSwitchTime = 0.2f;
	private const float StealthModeSwitchSpeed = 1.0f / StealthModeSwitchTime;
	
	[Flags]
	public enum ControlFlags {
		None      = 0,
		Movement  = 1 << 0,
		Stealth   = 1 << 1,
		Jumping   = 1 << 2,
		UseActions= 1 << 3,
		/// <summary>
		/// 15 is Movement | Stealth | Jumping | UseActions (1 + 2 + 4 + 8), so every input is
		/// allowed.
		/// </summary>
		All       = 15
	}

	/// <summary>
	/// Chooses what a swipe or the stealth button means: Stealth toggles crouching, and Jumping
	/// forwards both directions to the current state.
	/// </summary>
	public enum SellerioDragMode {
		Stealth,
		Jumping
	}

	//Blockers for sellerio
	[SerializeThis] private bool blockControlByTrigger;
	/// <summary>
	/// Each blocker alone makes IsControllable return false, whatever the flag masks say.
	/// </summary>
	[SerializeThis] private bool blockControlByDialogue;
	[SerializeThis] private bool blockControlByCinematics;

	public AudioSource AudioConsoleTyping;
	public AudioSource AudioFootsteps;
	public AudioSource AudioFootstepsWithEcho;
	public AudioSource audioHumming;
	public AudioSource audioScreaming;
	public AudioSource AudioSavingWobling;
	public AudioSource AudioJumping;
	public bool Echo;

	[SerializeThis]
	private float currentSpeed;

	[SerializeField]
	[SerializeThis]
	protected bool displayIcon;

	[SerializeThis]
	protected bool isHiddenInShadow;

	protected JumpObstacle activeJumpObstacle;

	private bool dragging;
	private int dragFinger;
	private Vector2 dragStart;

	/// <summary>
	/// curStealth eases toward desiredStealth in UpdateGame and feeds the Animator's Stealth blend;
	/// desiredStealth is only ever 0 or 1.
	/// </summary>
	[SerializeThis]
	private float curStealth;
	[SerializeThis]
	private float desiredStealth;
	
	public CapsuleCollider mainCollider;
	public CollisionChecker lowCeilingChecker;
	
	[SerializeThis] public SellerioDragMode DragMode;
	[SerializeThis] private bool stealthMode;
	[SerializeThis] private bool sliding;
	[SerializeThis] private bool runJump;
	[SerializeThis] private bool moveToAction;
	[SerializeThis] private bool running;
	
	[SerializeThis] private bool useActionOnce;
	
	[SerializeThis] private float animSpeed;
	[SerializeThis] private float animStealth;
	[SerializeThis] private bool animMoving;
	[SerializeThis] private bool animStealthWall;
	[SerializeThis] private bool animMovingBack;
	[SerializeThis] private bool animLadder;
	[SerializeThis] private int animLadderMovement;
	[SerializeThis] private bool animIdleAction;
	[SerializeThis] private bool animJump;
	[SerializeThis] private bool animJumpFromLeftFoot;
	[SerializeThis] private bool animJumpFromRightFoot;
	[SerializeThis] private bool animButton;
	[SerializeThis] private bool animSteamTap;
	[SerializeThis] private bool animBox;
	[SerializeThis] private bool animStunned;
	[SerializeThis] private bool animCaptured;
	[SerializeThis] private bool animRunJump;
	[SerializeThis] private bool animSlideLeft;
	[SerializeThis] private bool animSlideRight;
	[SerializeThis] private bool animLeverUp;
	[SerializeThis] private bool animLeverDown;
	[SerializeThis] private bool animLeverGroundLeft;
	[SerializeThis] private bool animLeverGroundRight;

	[SerializeField]
	[SerializeThis]
	protected ControlFlags controllable = ControlFlags.All;

	/// <summary>
	/// When set, this replaces controllable in IsControllable; scripted movement sets it to None to
	/// lock out all input, and null restores the normal mask.
	/// </summary>
	[SerializeThis]
	private ControlFlags? overrideControllable;
	
	/// <summary>
	/// While true, non-stealth movement always uses RunSpeed, so WalkSpeed is picked only when this
	/// is false and Running is false.
	/// </summary>
	public bool RunOnly = true;
	[SerializeField] private float walkSpeed = 1.0f;
	[SerializeField] private float runSpeed = 2.0f;
	[SerializeField] private float stealthSpeed = 0.5f;
	public float FollowerSpeedDecrease = 0.1f;
	public float SlideTime = 1.0f;
	public float RunJumpTime = 1.08f;
	public float RunJumpHeight = .5f;
	public float RunJumpSpeedModifier = 1.2f;

	[SerializeThis] private float loudness = 1f;

	public ParticleSystem BlowParticles { get; private set; }
	
	private List<GameObject> followers = new List<GameObject>();

	public ControlFlags Controllable {
		get {
			return controllable;
		}
		set {
			controllable = value;
		}
	}
	
	/// <summary>
	/// Succeeds when any requested bit is allowed, not all of them. For example, Movement | Stealth
	/// passes if only Stealth is enabled.
	/// </summary>
	public bool IsControllable(ControlFlags flags) {
		if(blockControlByTrigger ||
			blockControlByDialogue ||
			blockControlByCinematics) {
			return false;
		}
		
		// The override wins even when it is None, which makes every check fail.
		ControlFlags flagsToCheck = overrideControllable.HasValue ? overrideControllable.Value : controllable;
		
		if ((flagsToCheck & flags) > 0) {
			return true;
		}
		return false;
	}

	public bool BlockControlByTrigger {
		get {
			return blockControlByTrigger;
		}
		set {
			blockControlByTrigger = value;
		}
	}

	public bool BlockControlByDialogue {
		get {
			return blockControlByDialogue;
		}
		set {
			blockControlByDialogue = value;
		}
	}

	public bool BlockControlByCinematics {
		get {
			return blockControlByCinematics;
		}
		set {
			blockControlByCinematics = value;
		}
	}

	/// <summary>
	/// Pushes the new speed to CharacterMovement only on a real change; UpdateCurrentSpeed is the
	/// usual caller.
	/// </summary>
	public float CurrentSpeed {
		get {
			return currentSpeed;
		}
		set {
			if (currentSpeed != value) {
				currentSpeed = value;
				Movement.MoveSpeed = currentSpeed;
			}
		}
	}
	
	/// <summary>
	/// The three speed setters recompute CurrentSpeed and AnimSpeed immediately, so changes take
	/// effect mid-movement.
	/// </summary>
	public float WalkSpeed {
		get {
			return walkSpeed;
		}
		set {
			if (walkSpeed != value) {
				walkSpeed = value;
				UpdateCurrentSpeed();
			}
		}
	}

	public float RunSpeed {
		get {
			return runSpeed;
		}
		set {
			if (runSpeed != value) {
				runSpeed = value;
				UpdateCurrentSpeed();
			}
		}
	}
	
	public float StealthSpeed {
		get {
			return stealthSpeed;
		}
		set {
			if (stealthSpeed != value) {
				stealthSpeed = value;
				UpdateCurrentSpeed();
			}
		}
	}
	
	public CharacterMovement Movement { get; private set; }
	
	public CharacterRotation Rotation { get; private set; }
	 

	public SellerioEventsReceiver AnimationEvents { get; private set; }
	
	public RagdollSwitcher RagdollSwitcher { get; private set; }
	
	public MovedByBelt MovedByBelt { get; private set; }

	protected ColorChanger ColorChanger { get; private set; }

	public bool DisplayIcon {
		get {
			return displayIcon;
		}
		set {
			displayIcon = value;
		}
	}

	public bool IsHiddenInShadow {
		get {
			return isHiddenInShadow;
		}
		set {
			isHiddenInShadow = value;
		}
	}

	public JumpObstacle ActiveJumpObstacle {
		get {
			return activeJumpObstacle;
		}
		set {
			activeJumpObstacle = value;
		}
	}
	
	public bool IsFollowable {
		get {
			return CurrentState.IsFollowable;
		}
	}
	
	/// <summary>
	/// Entering stealth sets the blend target, shrinks the collider, disables sliding and switches
	/// to stealth speed; leaving stealth reverses all four.
	/// </summary>
	public bool StealthMode {
		get {
			return stealthMode;
		}
		set {
			if (stealthMode != value) {
				stealthMode = value;

				desiredStealth = value ? 1.0f : 0.0f;

				if (mainCollider != null) {
					// Height 0.8 centred at 0.4 and height 1.1 centred at 0.55 both put the
					// capsule bottom at 0, so the feet stay on the ground while the top drops.
					mainCollider.height = value ? 0.8f : 1.1f;
					mainCollider.transform.localPosition = value ? new Vector3(0, 0.4f, 0) : new Vector3(0, 0.55f, 0);
					
					CachedRigidbody.MovePosition (CachedRigidbody.position - new Vector3 (0, 0.001f, 0));
					// it is necessary to push the Jumping obstacles away, or they might stop him from transforming (get out of stealth)
				}
			
				// Stealth and sliding are mutually exclusive in CharacterMovement.
				Movement.SlidingEnabled = !stealthMode;
				
				UpdateCurrentSpeed();
			}
		}
	}

	/// <summary>
	/// Starting a slide picks the side opposite the foot the next jump would leave from; ending it
	/// clears both sides and restores the full-height collider.
	/// </summary>
	public bool Sliding {
		get {
			return sliding;
		}
		set {
			if (sliding != value) {
				sliding = value;
				if (sliding) {
					// The step events set JumpFromRightFoot after a left step, so a slide started
					// then plays SlideLeft.
					if (AnimJumpFromRightFoot) {
						AnimSlideLeft = true;
					} else {
						AnimSlideRight = true;
					}
				} else {
					AnimSlideLeft = false;
					AnimSlideRight = false;
				}

				mainCollider.height = sliding ? 0.8f : 1.1f;
				mainCollider.transform.localPosition = sliding ? new Vector3(0, 0.4f, 0) : new Vector3(0, 0.55f, 0);
			}
		}
	}

	/// <summary>
	/// Besides the Animator flag, a run jump raises speed by RunJumpSpeedModifier via
	/// UpdateCurrentSpeed.
	/// </summary>
	public bool RunJump {
		get {
			return runJump;
		}
		set {
			if (runJump != value) {
				runJump = value;
				AnimRunJump = runJump;
				UpdateCurrentSpeed();
			}
		}
	}

	public bool MoveToAction {
		get {
			return moveToAction;
		}
		set {
			if (moveToAction != value) {
				moveToAction = value;
				UpdateCurrentSpeed();
			}
		}
	}

	public bool Running {
		get {
			return running;
		}
		set {
			if (running != value) {
				running = value;
				UpdateCurrentSpeed();
			}
		}
	}

	public float Loudness {
		get { return loudness; }
		set {
			if (loudness == value)
				return;

			loudness = value;
		}
	}

	public bool UseActionOnce {
		get {
			return useActionOnce;
		}
		set {
			useActionOnce = value;
		}
	}

	public Animator Animator { get; private set; }
	
	private int AnimVarSpeed { get; set; }
	private int AnimVarStealth { get; set; }
	private int AnimVarMoving { get; set; }
	private int AnimVarStealthWall { get; set; }
	
	private int AnimVarIdleAction { get; set; }
	private int AnimVarJump { get; set; }
	private int AnimVarJumpFromLeftFoot { get; set; }
	private int AnimVarJumpFromRightFoot { get; set; }
	private int AnimVarButton { get; set; }
	private int AnimVarSteamTap { get; set; }
	private int AnimVarBox { get; set; }
	private int AnimVarStunned { get; set; }
	private int AnimVarCaptured { get; set; }
	private int AnimVarRunJump { get; set; }
	private int AnimVarSlideLeft { get; set; }
	private int AnimVarSlideRight { get; set; }
	private int AnimVarLeverUp { get; set; }
	private int AnimVarLeverDown { get; set; }
	private int AnimVarLeverGroundLeft { get; set; }
	private int AnimVarLeverGroundRight { get; set; }
	
	private int AnimVarFalling { get; set; }
	private int AnimVarMovingBack { get; set; }
	private int AnimVarLadder { get; set; }
	private int AnimVarLadderMovement { get; set; }
	
	public int AnimStateJump { get; private set; }
	public int AnimStateButton { get; private set; }
	public int AnimStateSteamTap { get; private set; }
	public int AnimStateBoxIn { get; private set; }
	public int AnimStateBoxIdle { get; private set; }
	public int AnimStateBoxOut { get; private set; }
	public int AnimStateMovement { get; private set; }
	public int AnimStateLeverGroundLeft { get; private set; }
	public int AnimStateLeverGroundRight { get; private set; }
	public int AnimStateLeverUp { get; private set; }
	public int AnimStateLeverDown { get; private set; }

	/// <summary>
	/// Each Anim* setter stores the value for serialization and writes it to the Animator by the
	/// hash cached in Awake, so none can be used before Awake.
	/// </summary>
	public float AnimSpeed {
		get {
			return animSpeed;
		}
		set {
			animSpeed = value;
			Animator.SetFloat(AnimVarSpeed, value);
		}
	}
	
	public float AnimStealth {
		get {
			return animStealth;
		}
		set {
			animStealth = value;
			Animator.SetFloat(AnimVarStealth, value);
		}
	}
	
	public bool AnimMoving {
		get {
			return animMoving;
		}
		set {
			animMoving = value;
			Animator.SetBool(AnimVarMoving, value);
		}
	}
	
	public bool AnimStealthWall {
		get {
			return animStealthWall;
		}
		set {
			animStealthWall = value;
			Animator.SetBool(AnimVarStealthWall, value);
		}
	}
	
	public bool AnimMovingBack {
		get {
			return animMovingBack;
		}
		set {
			animMovingBack = value;
			Animator.SetBool(AnimVarMovingBack, value);
		}
	}
	
	public bool AnimLadder {
		get {
			return animLadder;
		}
		set {
			animLadder = value;
			Animator.SetBool(AnimVarLadder, value);
		}
	}
	
	public int AnimLadderMovement {
		get {
			return animLadderMovement;
		}
		set {
			animLadderMovement = value;
			Animator.SetInteger(AnimVarLadderMovement, value);
		}
	}
	
	public bool AnimIdleAction {
		get {
			return animIdleAction;
		}
		set {
			animIdleAction = value;
			Animator.SetBool(AnimVarIdleAction, value);
		}
	}
	
	public bool AnimJump {
		get {
			return animJump;
		}
		set {
			animJump = value;
			Animator.SetBool(AnimVarJump, value);
		}
	}

	public bool AnimJumpFromLeftFoot {
		get {
			return animJumpFromLeftFoot;
		}
		set {
			animJumpFromLeftFoot = value;
			Animator.SetBool(AnimVarJumpFromLeftFoot, value);
		}
	}

	public bool AnimJumpFromRightFoot {
		get {
			return animJumpFromRightFoot;
		}
		set {
			animJumpFromRightFoot = value;
			Animator.SetBool(AnimVarJumpFromRightFoot, value);
		}
	}
	
	public bool AnimButton {
		get {
			return animButton;
		}
		set {
			animButton = value;
			Animator.SetBool(AnimVarButton, value);
		}
	}
	
	public bool AnimSteamTap {
		get {
			return animSteamTap;
		}
		set {
			animSteamTap = value;
			Animator.SetBool(AnimVarSteamTap, value);
		}
	}
	
	public bool AnimBox {
		get {
			return animBox;
		}
		set {
			animBox = value;
			Animator.SetBool(AnimVarBox, value);
		}
	}
	
	public bool AnimStunned {
		get {
			return animStunned;
		}
		set {
			animStunned = value;
			Animator.SetBool(AnimVarStunned, value);
		}
	}
	
	public bool AnimCaptured {
		get {
			return animCaptured;
		}
		set {
			animCaptured = value;
			Animator.SetBool(AnimVarCaptured, value);
		}
	}

	public bool AnimRunJump {
		get {
			return animRunJump;
		}
		set {
			animRunJump = value;
			Animator.SetBool(AnimVarRunJump, value);
		}
	}
	
	public bool AnimSlideLeft {
		get {
			return animSlideLeft;
		}
		set {
			animSlideLeft = value;
			Animator.SetBool(AnimVarSlideLeft, value);
		}
	}
	
	public bool AnimSlideRight {
		get {
			return animSlideRight;
		}
		set {
			animSlideRight = value;
			Animator.SetBool(AnimVarSlideRight, value);
		}
	}

	public bool AnimLeverUp {
		get {
			return animLeverUp;
		}
		set {
			animLeverUp = value;
			Animator.SetBool(AnimVarLeverUp, value);
		}
	}

	public bool AnimLeverDown {
		get {
			return animLeverDown;
		}
		set {
			animLeverDown = value;
			Animator.SetBool(AnimVarLeverDown, value);
		}
	}

	public bool AnimLeverGroundLeft {
		get {
			return animLeverGroundLeft;
		}
		set {
			animLeverGroundLeft = value;
			Animator.SetBool(AnimVarLeverGroundLeft, value);
		}
	}

	public bool AnimLeverGroundRight {
		get {
			return animLeverGroundRight;
		}
		set {
			animLeverGroundRight = value;
			Animator.SetBool(AnimVarLeverGroundRight, value);
		}
	}
	
	/// <summary>
	/// Falling is a trigger, so it has no mirror field and is not replayed by OnDeserialized.
	/// </summary>
	public void SetFalling() {
		Animator.SetTrigger(AnimVarFalling);
	}

	/// <summary>
	/// Animator parameters are not part of the serialized fields, so after loading, every mirrored
	/// value is written back to the Animator; without this the restored character would animate
	/// from defaults.
	/// </summary>
	protected override void OnDeserialized() {
		base.OnDeserialized ();
		
		Animator.SetFloat(AnimVarSpeed, animSpeed);
		Animator.SetFloat(AnimVarStealth, animStealth);
		Animator.SetBool(AnimVarMoving, animMoving);
		Animator.SetBool(AnimVarStealthWall, animStealthWall);
		Animator.SetBool(AnimVarIdleAction, animIdleAction);
		Animator.SetBool(AnimVarJump, animJump);
		Animator.SetBool(AnimVarJumpFromLeftFoot, animJumpFromLeftFoot);
		Animator.SetBool(AnimVarJumpFromRightFoot, animJumpFromRightFoot);
		Animator.SetBool(AnimVarButton, animButton);
		Animator.SetBool(AnimVarSteamTap, animSteamTap);
		Animator.SetBool(AnimVarBox, animBox);
		Animator.SetBool(AnimVarStunned, animStunned);
		Animator.SetBool(AnimVarCaptured, animCaptured);
		Animator.SetBool(AnimVarRunJump, animRunJump);
		Animator.SetBool(AnimVarSlideLeft, animSlideLeft);
		Animator.SetBool(AnimVarSlideRight, animSlideRight);
		Animator.SetBool(AnimVarLeverUp, animLeverUp);
		Animator.SetBool(AnimVarLeverDown, animLeverDown);
		Animator.SetBool(AnimVarLeverGroundLeft, animLeverGroundLeft);
		Animator.SetBool(AnimVarLeverGroundRight, animLeverGroundRight);
		Animator.SetBool(AnimVarMovingBack, animMovingBack);
		Animator.SetBool(AnimVarLadder, animLadder);
		Animator.SetInteger(AnimVarLadderMovement, animLadderMovement);
	}

	[SerializeThis]
	public GameAction CurrentAction { get; set; }
	
	[SerializeThis]
	public SellerioActionData CurrentActionData { get; set; }
	
	[SerializeThis]
	public bool ActionEnabled { get; set; }
	
	/// <summary>
	/// All three gates must pass: this character allows actions, an action is in range, and that
	/// action itself is enabled.
	/// </summary>
	public bool CanDoAction {
		get {
			return ActionEnabled && CurrentAction != null && CurrentAction.ActionEnabled;
		}
	}
	
	/// <summary>
	/// Picks the speed for the current mode, then maps it onto the Animator's Speed blend, where 0
	/// is stealth, 0.5 is walk and 1 is run. It expects StealthSpeed &lt; WalkSpeed &lt; RunSpeed
	/// so neither divisor is zero.
	/// </summary>
	private void UpdateCurrentSpeed() {
		// Property setters may run outside play mode, where there is no movement to update.
		if (!Application.isPlaying) {
			return;
		}

		float curSpeed = 0.0f;
		// Stealth outranks running: with stealth on, RunOnly and Running are ignored.
		if (StealthMode) {
			curSpeed = StealthSpeed;
		} else if (Running || RunOnly) {
			if (runJump)
				curSpeed = RunSpeed * RunJumpSpeedModifier;
			else
				curSpeed = RunSpeed;
		}
		else {
			curSpeed = WalkSpeed;
		}

		CurrentSpeed = curSpeed;
		
		float animation = 0.0f;
		// With the defaults, stealth 0.5 gives (0.5 − 0.5) / (1 − 0.5) × 0.5 = 0, walk 1 gives
		// 0.5, and run 2 gives 0.5 + 1 × 0.5 = 1.
		if (curSpeed < WalkSpeed) {
			animation = (curSpeed - StealthSpeed) / (WalkSpeed - StealthSpeed) * 0.5f;
		}
		else {
			animation = 0.5f + (curSpeed - WalkSpeed) / (RunSpeed - WalkSpeed) * 0.5f;
		}
		AnimSpeed = animation;
	}
	
	protected override void Awake() {
		base.Awake();
		
		// Components are fetched before the hashes and the first UpdateCurrentSpeed, because the
		// speed setters reach into Movement and the Animator.
		Movement = GetComponent<CharacterMovement>();
		Rotation = GetComponent<CharacterRotation>();
		Animator = GetComponentInChildren<Animator>();
		AnimationEvents = GetComponentInChildren<SellerioEventsReceiver>();
		RagdollSwitcher = GetComponent<RagdollSwitcher>();
		MovedByBelt = GetComponent<MovedByBelt>();
		ColorChanger = GetComponent<ColorChanger>();

		// Hashes are computed once here so the per-frame setters avoid string lookups; each name
		// must match a parameter in the Animator controller.
		AnimVarSpeed = Animator.StringToHash("Speed");
		AnimVarStealth = Animator.StringToHash("Stealth");
		AnimVarMoving = Animator.StringToHash("Moving");
		AnimVarStealthWall = Animator.StringToHash("StealthWall");
		AnimVarMovingBack = Animator.StringToHash("MovingBack");
		AnimVarIdleAction = Animator.StringToHash("IdleAction");
		AnimVarJump = Animator.StringToHash("Jump");
		AnimVarJumpFromLeftFoot = Animator.StringToHash("JumpFromLeftFoot");
		AnimVarJumpFromRightFoot = Animator.StringToHash("JumpFromRightFoot");
		AnimVarButton = Animator.StringToHash("Button");
		AnimVarSteamTap = Animator.StringToHash("SteamTap");
		AnimVarBox = Animator.StringToHash("Box");
		AnimVarStunned = Animator.StringToHash("Stunned");
		AnimVarCaptured = Animator.StringToHash("Captured");
		AnimVarSlideLeft = Animator.StringToHash("SlideLeft");
		AnimVarSlideRight = Animator.StringToHash("SlideRight");
		AnimVarRunJump = Animator.StringToHash("RunJump");
		AnimVarLeverUp = Animator.StringToHash("LeverUp");
		AnimVarLeverDown = Animator.StringToHash("LeverDown");
		AnimVarFalling = Animator.StringToHash("Falling");
		AnimVarLeverGroundRight = Animator.StringToHash("LeverGroundRight");
		AnimVarLeverGroundLeft = Animator.StringToHash("LeverGroundLeft");
		AnimVarLadder = Animator.StringToHash("Ladder");
		AnimVarLadderMovement = Animator.StringToHash("LadderMovement");
		// State hashes use the full layer path so callers can compare them with the hash of the
		// Animator's current state.
		AnimStateJump = Animator.StringToHash("Base Layer.Jump");
		AnimStateButton = Animator.StringToHash("Base Layer.Button");
		AnimStateSteamTap = Animator.StringToHash("Base Layer.SteamTap");
		AnimStateBoxIn = Animator.StringToHash("Base Layer.BoxIn");
		AnimStateBoxIdle = Animator.StringToHash("Base Layer.BoxIdle");
		AnimStateBoxOut = Animator.StringToHash("Base Layer.BoxOut");
		AnimStateMovement = Animator.StringToHash("Base Layer.Movement");
		AnimStateLeverGroundLeft = Animator.StringToHash("Base Layer.LeverGroundLeft");
		AnimStateLeverGroundRight = Animator.StringToHash("Base Layer.LeverGroundRight");
		AnimStateLeverUp = Animator.StringToHash("Base Layer.LeverUp");
		AnimStateLeverDown = Animator.StringToHash("Base Layer.LeverDown");
		// Any exception from the child lookup leaves BlowParticles null, so users must check it
		// before use.
		try {
			BlowParticles = FindChildRecursive("BlowParticles").GetComponent<ParticleSystem>();
		} catch {
		}
		
		UpdateCurrentSpeed();
	}

	/// <summary>
	/// Loudness starts at 0 on each start.
	/// </summary>
	private void Start() {
		Loudness = 0.0f;

		// Footstep handlers are hooked up before the deserialization check, so a loaded game still
		// gets step sounds and foot tracking.
		AnimationEvents.Step += AnimationEvents_Step;
		AnimationEvents.StepLeft += AnimationEvents_StepLeft;
		AnimationEvents.StepRight += AnimationEvents_StepRight;
		
		// A loaded game keeps the state it restored; only a fresh start enters Idle.
		if(this.IsBeingDeserialized()) {
			return;
		}

		ChangeState(GetState<SellerioIdle>());
	}

	/// <summary>
	/// Plays a step sound only while CharacterMovement reports Moving, preferring the echo source
	/// when Echo is set and that source exists.
	/// </summary>
	private void AnimationEvents_Step(object sender, EventArgs e) {
		if (Movement.State == MovementState.Moving) {
			if (Echo && AudioFootstepsWithEcho != null) {
				AudioFootstepsWithEcho.Play ();
			} else if (AudioFootsteps != null) {
				AudioFootsteps.Play ();
			}
		}
	}
	
	/// <summary>
	/// The foot that just stepped is not the take-off foot, so a left step makes the next jump
	/// leave from the right foot. The mapping is frozen while a run jump plays.
	/// </summary>
	private void AnimationEvents_StepLeft(object sender, EventArgs e) {
		if(AnimRunJump) return;
		
		AnimJumpFromLeftFoot = false;
		AnimJumpFromRightFoot = true;
	}
	
	private void AnimationEvents_StepRight(object sender, EventArgs e) {
		if(AnimRunJump) return;
		
		AnimJumpFromLeftFoot = true;
		AnimJumpFromRightFoot = false;
    }
    
	/// <summary>
	/// Tells if sellerio has any followers
	/// This is checked by some AI
	/// </summary>
	public bool HasFollower {
		get { return followers.Count > 0; }
	}

	/// <summary>
	/// Adding or removing a follower recomputes speed at once; the list holds references and
	/// duplicates are not prevented.
	/// </summary>
	public void AddFollower(GameObject go) {
		followers.Add (go);
		UpdateCurrentSpeed();
	}

	public void RemoveFollower(GameObject go) {
		followers.Remove (go);
		UpdateCurrentSpeed();
	}

	/// <summary>
	/// The position is logged before the control check, so blocked clicks still appear in the input
	/// log.
	/// </summary>
	public void Clicked(Vector3 pos) {
		InputLog.AddLine("        - Sellerio:  X: "+transform.position.x+"  Y: "+transform.position.y);
        if(!IsControllable(ControlFlags.Movement)) {
			return;
		}

		CurrentState.Clicked(pos);
	}
	
	public void DoubleClicked(Vector3 pos) {
		if(!IsControllable(ControlFlags.Movement)) {
			return;
		}

		CurrentState.DoubleClicked(pos);
	}

	/// <summary>
	/// Only parameters that are currently true are written, which clears every pose flag except the
	/// Speed and Stealth floats and the ladder parameters.
	/// </summary>
	public void DisableAnimations() {
		if (AnimMoving) {
			AnimMoving = false;
		}
		if (AnimStealthWall) {
			AnimStealthWall = false;
		}
		if (AnimMovingBack) {
			AnimMovingBack = false;
		}
		if (AnimIdleAction) {
			AnimIdleAction = false;
		}
		if (AnimJump) {
			AnimJump = false;
		}
		if (AnimJumpFromLeftFoot) {
			AnimJumpFromLeftFoot = false;
		}
		if (AnimJumpFromRightFoot) {
			AnimJumpFromRightFoot = false;
		}
		if (AnimButton) {
			AnimButton = false;
		}
		if (AnimSteamTap) {
			AnimSteamTap = false;
		}
		if (AnimBox) {
			AnimBox = false;
		}
		if (AnimStunned) {
			AnimStunned = false;
		}
		if (AnimCaptured) {
			AnimCaptured = false;
		}
		if (AnimRunJump) {
			AnimRunJump = false;
		}
		if (AnimSlideLeft) {
			AnimSlideLeft = false;
		}
		if (AnimSlideRight) {
			AnimSlideRight = false;
		}
		if (AnimLeverUp) {
			AnimLeverUp = false;
		}
		if (AnimLeverDown) {
			AnimLeverDown = false;
		}
		if (AnimLeverGroundLeft) {
			AnimLeverGroundLeft = false;
		}
		if (AnimLeverGroundRight) {
			AnimLeverGroundRight = false;
		}
	}
	
	/// <summary>
	/// Maps the current action's type to the state that performs it. The first matching test wins,
	/// so a type tested earlier takes precedence over any later test it also satisfies.
	/// </summary>
	public void ExecuteCurrentAction() {
		if(CurrentAction is SteamTapHacking) {
			ChangeState(GetState<SellerioSteamTapHacking>());
			return;
		}

		if(CurrentAction is SteamTap) {
			ChangeState(GetState<SellerioSteamTap>());
			return;
		}

		if(CurrentAction is PushButtonHacking) {
			ChangeState(GetState<SellerioHacking>());
			return;
		}

		if(CurrentAction is Charger) {
			ChangeState(GetState<SellerioOvercharge>());
			return;
		}

		if(CurrentAction is PushButton) {
			ChangeState(GetState<SellerioPushButton>());
			return;
		}
		
		if(CurrentAction is HidingBox) {
			ChangeState(GetState<SellerioHideInBox>());
			return;
		}
		
		if(CurrentAction is FullbodyScanner) {
			ChangeState(GetState<SellerioSaveCheckpoint>());
			return;
		}
		
		// HideAction and GetOrders need matching action data; without it they fall through to the
		// Idle reset at the end.
		if (CurrentAction is HideAction) {
			
			if (CurrentActionData is SellerioHideActionData) {
				var data = CurrentActionData as SellerioHideActionData;
				var action = GetState<SellerioHide>();
				action.CurrentHideSpot = data.HidingSpot;
				ChangeState (action);
				return;
			}
			
		} else if (CurrentAction is GetOrders) {

			if (CurrentActionData is SellerioGetOrdersActionData) {
				var data = CurrentActionData as SellerioGetOrdersActionData;
				var getOrders = GetState<SellerioGetOrders>();
				getOrders.CurrentGetOrdersPhase = data.ActionPhase;
				ChangeState (getOrders);
				return;
			}

		} else if (CurrentAction is WallSwitch) {
			ChangeState (GetState<SellerioWallSwitch>());
			return;

		} else if (CurrentAction is Lever) {
			ChangeState (GetState<SellerioLever>());
			return;

		} else if (CurrentAction is CapsuleLift) {
			ChangeState (GetState<SellerioCapsuleLift>());
			return;

		} else if (CurrentAction is Ladder) {
			ChangeState (GetState<SellerioLadder>());
			return;
			
		} else if (CurrentAction is WoblingBonus) {
			ChangeState (GetState<SellerioCollectWobling>());
			return;
			
		} else if (CurrentAction is FloorMovement) {
			ChangeState (GetState<SellerioFloorMovement>());
			return;
		
		} else if (CurrentAction is TransferDoor) {
			ChangeState (GetState<SellerioTransferDoor>());
			return;
		
		} else if (CurrentAction is GameAction) {
			CurrentAction.DoAction();
		}

		AnimMoving = false;
		ChangeState(GetState<SellerioIdle>());
	}

	/// <summary>
	/// Entry point for choosing an action: the character walks to it through the get-to-action
	/// state, and ExecuteCurrentAction runs once it arrives.
	/// </summary>
	public void DoAction(GameAction action, SellerioActionData data = null) {
		if (!IsControllable(ControlFlags.UseActions)) {
			return;
		}

		// UseActionOnce allows this one request and then removes UseActions from the mask, so
		// later requests stop at the check above.
		if (UseActionOnce) {
			Controllable &= ~ControlFlags.UseActions;
			UseActionOnce = false;
		}
		// Choosing the action already in progress forwards the new data to the running state
		// instead of restarting, even when ActionEnabled is false.
		if (action == CurrentAction && CurrentState is ISellerioActionState) {
			((ISellerioActionState)CurrentState).NewActionData (data);
			return;
		}

		if (!ActionEnabled) {
			return;
		}

		// Only one marker is visible at a time; StateChanged hides it again when the character
		// goes Idle.
		if (CurrentAction != null) {
			CurrentAction.HideMarker();
		}
		
		CurrentAction = action;
		CurrentActionData = data;
		
		action.DisplayMarker(data);

		ChangeState(GetState<SellerioGetToAction>());
	}
	
	/// <summary>
	/// Starts the state for CurrentAction without walking there first and without checking the
	/// control flags. Lift and ladder requests need their typed data to supply a target floor, and
	/// a request without it is ignored.
	/// </summary>
	public void DoAction(SellerioActionData data = null) {
		if (!ActionEnabled || CurrentAction == null) {
			return;
		}
		if (CurrentAction is PushButton) {
			ChangeState(GetState<SellerioPushButton>());
		} else if(CurrentAction is HidingBox) {
			ChangeState(GetState<SellerioHideInBox>());
		} else if(CurrentAction is FullbodyScanner) {
			ChangeState(GetState<SellerioSaveCheckpoint>());
		} else if (CurrentAction is HideAction) {
			ChangeState(GetState<SellerioHide>());
		} else if (CurrentAction is WallSwitch) {
			ChangeState(GetState<SellerioWallSwitch>());
		} else if (CurrentAction is Lever) {
			ChangeState(GetState<SellerioLever>());
		} else if (CurrentAction is CapsuleLift) {
			var liftData = data as SellerioLiftActionData;
			if (liftData == null) {
				return;
			}
			var action = GetState<SellerioCapsuleLift>();
			action.TargetFloor = liftData.TargetFloor;
			ChangeState(action);
		} else if (CurrentAction is Ladder) {
			var liftData = data as SellerioLadderActionData;
			if (liftData == null) {
				return;
			}
			var action = GetState<SellerioLadder>();
			action.TargetFloor = liftData.TargetFloor;
			ChangeState(action);
		}
	}

	protected override void StateChanged(SellerioState oldState, SellerioState newState) {
		if (newState is SellerioIdle && CurrentAction != null) {
			CurrentAction.HideMarker();
		}
	}

	public void ReturnFromShadow() {
		CurrentState.ReturnFromShadow();
	}
	
	/// <summary>
	/// Entering an action sensor's range makes that action current and shows its GUI.
	/// </summary>
	protected override void Detected(Sensor sensor, GameObject other) {
		if(sensor is ActionSensor) {
			var action = other.GetComponent<GameAction>();
			if(action != null) {
				CurrentAction = action;
				action.InvokeGUI(this);
			}
		}
	}
	
	protected override void Undetected(Sensor sensor, GameObject other) {
		if(sensor is ActionSensor) {
			var action = other.GetComponent<GameAction>();
			// Leaving only clears the action it matches, so an action that replaced it in an
			// overlapping range stays current.
			if(action != null && action == CurrentAction) {
				CurrentAction = null;
				action.DismissGUI();
			}
		}
	}

	/// <summary>
	/// Reads touch swipes when the drag mode's control flag is allowed. Each swipe is removed once
	/// read so it is handled only once, and the Up bit is tested first, so a swipe carrying both
	/// bits counts as up.
	/// </summary>
	protected void HandleDrag() {
		if (DragMode == SellerioDragMode.Stealth && !IsControllable(ControlFlags.Stealth) ||
		    DragMode == SellerioDragMode.Jumping && !IsControllable(ControlFlags.Jumping)) {
			return;
		}
		
		if (Singleton<Gestures>.Exists && Gestures.GestureAvailable) {
			Gesture? gestureNullable = Gestures.GetGesture(GestureType.Swipe);
			if (gestureNullable != null){
				Gesture gesture = gestureNullable.Value;
				Gestures.RemoveGesture(gesture);
				
				if ((gesture.SwipeDirection & TKSwipeDirection.Up) == TKSwipeDirection.Up) {
					// Touch input clears GamePadUsed, and the gamepad path below sets it, so it
					// records the last input method used.
					Singleton<GameManager>.Instance.GamePadUsed = false;
					DraggedUp(gesture.SwipeDirection); 
				}
				else if ((gesture.SwipeDirection & TKSwipeDirection.Down) == TKSwipeDirection.Down) {
					Singleton<GameManager>.Instance.GamePadUsed = false;
					DraggedDown(gesture.SwipeDirection); 
				}
			}
		}
	}

	/**
	 * This handles the gamepad controls for the sellerio
	 */
	protected void HandleGamepad() {
		// A negative level index means no level is running, so gamepad input is ignored entirely.
		if (Singleton<GameManager>.Instance.CurrentLevelIndex < 0) {
			return; 
		}

		// Is there a captured Input
		if (Singleton<GameManager>.Instance.GetCapturedInput(false) != null ) {
			return;
		}

		// Input is ignored during a run jump, so stealth and action presses cannot interrupt it.
		if (RunJump) {
			return;
		}

		// stealth mode
		if (CurrentState.StealthSwitchEnabled && (DragMode == SellerioDragMode.Stealth && IsControllable(ControlFlags.Stealth) ||
			    DragMode == SellerioDragMode.Jumping && IsControllable(ControlFlags.Jumping))) {

			if (Singleton<GameManager>.Instance.Controls.Stealth()) {
				// sneak / step left or right
				Singleton<GameManager>.Instance.GamePadUsed = true;
				if (DragMode == SellerioDragMode.Stealth) {
					// Stealth is not toggled from the step-back state. Leaving stealth waits until
					// lowCeilingChecker reports free space, so the character stays crouched under
					// a low ceiling.
					if (!(CurrentState is SellerioStepBack)) {
						if (StealthMode) {
							// Sneak check for collider
							if(!lowCeilingChecker.Collides) {
								StealthMode = false;
							}
						} else {
							StealthMode = true;
						}
					}
				} else {
					CurrentState.DraggedDown(TKSwipeDirection.Down);
				}
			}

			// jumping 
			if (Singleton<GameManager>.Instance.Controls.Jump()) {
				// jump
				Singleton<GameManager>.Instance.GamePadUsed = true;
				if (DragMode == SellerioDragMode.Stealth) {
					// In Stealth drag mode, jump while crouched stands up (when headroom allows)
					// instead of jumping.
					if (!StealthMode) {
						CurrentState.DraggedUp(TKSwipeDirection.Up);
					} else if (!lowCeilingChecker.Collides) {
						StealthMode = false;
					}
				} else {
					CurrentState.DraggedUp(TKSwipeDirection.Up);
				}
			}
		}

		// action button only relevant if no input is focused. e.g. if sliding a cable
		if (Singleton<GameManager>.Instance.GetCapturedInput(true) == null) {

			// Finds the nearest GUI button along the Z axis at about waist height. The action
			// button tests both directions, BackAction casts only along +Z, and FrontAction only
			// along −Z.
			GUIButtonObject currentButton = null;
			float minDistance = Mathf.Infinity;

			// is the action button pressed
			bool isActionPressed = Singleton<GameManager>.Instance.Controls.Action();

			// is action button pressed or back button is pressed
			if (isActionPressed || Singleton<GameManager>.Instance.Controls.BackAction()) {
				RaycastHit hit;
				if (Physics.Raycast(CachedTransform.position + new Vector3(0, 0.5f, 0), Vector3.forward, out hit, 
					Mathf.Infinity, 256)) {
					currentButton = hit.rigidbody.GetComponent<GUIButtonObject>();
					minDistance = hit.distance;
				}
			}

			// is action button pressed or front button is pressed
			if (isActionPressed || Singleton<GameManager>.Instance.Controls.FrontAction()) {
				RaycastHit hit;
				if (Physics.Raycast(CachedTransform.position + new Vector3(0, 0.5f,0), Vector3.back, out hit, 
					Mathf.Infinity, 256)) {
					GUIButtonObject frontButton = hit.rigidbody.GetComponent<GUIButtonObject>();
					if (frontButton != null) {
						// A front hit replaces the back one only if it is strictly closer, so on a
						// tie the back button wins.
						if (currentButton == null || hit.distance < minDistance) {
							currentButton = frontButton;
						}
					}
				}
			}

			// call back action for gui button
			if (currentButton != null) {
				currentButton.Clicked();
			}
		}
	}

	/// <summary>
	/// In Stealth mode an up-swipe first stands the character up, if headroom allows, and only
	/// jumps when already standing.
	/// </summary>
	public void DraggedUp(TKSwipeDirection direction) {
		if (DragMode == SellerioDragMode.Stealth) {
			if (StealthMode) {
				if(!lowCeilingChecker.Collides) {
					StealthMode = false;
				}
			} else {
				CurrentState.DraggedUp (direction);
			}
		} else {
			CurrentState.DraggedUp (direction);
		}
	}

	public void OnJumped() {
		if(AudioJumping) {
			AudioJumping.Play();
		}
	}
	
	/// <summary>
	/// In Stealth mode a down-swipe only enters stealth and never leaves it; only the other mode
	/// passes it to the state.
	/// </summary>
	public void DraggedDown(TKSwipeDirection direction) {
		if (DragMode == SellerioDragMode.Stealth) {
			if (!StealthMode) {
				StealthMode = true;
			}
		} else {
			CurrentState.DraggedDown (direction);
		}
	}

	/// <summary>
	/// Per-frame order: swipes (only when the state allows stealth switching), then the gamepad,
	/// then the stealth blend step.
	/// </summary>
	protected override void UpdateGame() {
		if (CurrentState.StealthSwitchEnabled) {
			HandleDrag();
		}
		
		HandleGamepad();
		
		if (curStealth != desiredStealth) {
			// At 5 units per second a full 0 to 1 blend takes 0.2 s, about 0.083 per frame at 60
			// fps; the value is clamped so it never overshoots.
			var dt = Time.deltaTime * StealthModeSwitchSpeed;
			
			if (curStealth > desiredStealth) {
				curStealth -= dt;
				if (curStealth < desiredStealth) {
					curStealth = desiredStealth;
				}
			} else {
				curStealth += dt;
				if (curStealth > desiredStealth) {
					curStealth = desiredStealth;
				}
			}
			
			AnimStealth = curStealth;
		}
	}
	
	/// <summary>
	/// Sets the velocity through CharacterMovement instead of adding to it.
	/// </summary>
	public void AddForce(Vector3 force) {
		Movement.SetVelocity(force);
	}
	
	/// <summary>
	/// Repeated captures are ignored while already captured, so the explode choice of the first
	/// capture holds.
	/// </summary>
	public void Capture(bool explode = true) {
		if (CurrentState is SellerioCaptured) {
			return;
		}
		
		var captured = GetState<SellerioCaptured>();
		captured.Explode = explode;
		
		ChangeState(captured);
	}

	/// <summary>
	/// Unlike Capture, this re-enters the falling state even when already falling, with the new
	/// flags.
	/// </summary>
	public void Fall(bool rotate = false, bool ragdoll = false) {
		var falling = GetState<SellerioFalling>();
		falling.Rotate = rotate;
		falling.Ragdoll = ragdoll;
		
		ChangeState(falling);
	}

	public void ChangeColor(Color color, float time) {
		ColorChanger.ChangeColor (color, time);
	}

	internal void StopSounds() {
		if (AudioConsoleTyping != null) {
			AudioConsoleTyping.Stop ();
		}
	}
	
	/// <summary>
	/// Collisions during loading are ignored so restoring positions does not trigger state
	/// reactions.
	/// </summary>
	void OnCollisionEnter() {
		if (LevelSerializer.IsDeserializing) {
			return;
		}

		if(CurrentState != null) {
			CurrentState.OnCollision();
		}
	}

	/// <summary>
	/// Scripted movement always runs upright at run speed. When the script drives the state, all
	/// player input is locked through the override until it finishes.
	/// </summary>
	public void ScriptedMovementStarted(int direction, bool changeState) {	
		Running = true;
		StealthMode = false;

		if (changeState) {
			overrideControllable = ControlFlags.None;
		}
	}
	
	/// <summary>
	/// Re-enters the move state at each waypoint, but only when the script controls the state.
	/// </summary>
	public void ScriptedMovementNextWP(int direction, int wpIdx, bool changeState) {
		if (changeState) {
			ChangeState(GetState<SellerioMove>());
		}
	}
	
	/// <summary>
	/// Clearing the override returns IsControllable to the normal controllable mask.
	/// </summary>
	public void ScriptedMovementFinished(int direction) {
		overrideControllable = null;
	}
	
	public bool IsMovementLooped() {
		return false;
	}

}
