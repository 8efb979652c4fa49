using UnityEngine;
using System.Text.RegularExpressions;


/// <summary>
/// Guard enemy that works through groups of tasks. Task changes happen in two steps: NextTask and
/// SetTaskGroup only move the target indices, and UpdateTask moves the actual indices toward them.
/// </summary>
public class TaskableCatcher : GameBaseBehaviour, IDestroyableEnemy, IPausableEnemy, IChargeable, ICanFollowPath, ITeslaDestroyable
{
	/// <summary>
	/// Indicates state of catcher due to pause of the game.
	/// </summary>
	[SerializeThis]
	private bool paused = false;
	/// <summary>
	/// Indicates state of catcher due to pause of the game.
	/// </summary>
	public bool Paused
	{
		get
		{
			return paused;
		}
		set
		{
			// The setter only acts on a real change, so repeated Pause or Unpause calls do not
			// reapply the pause effects.
			if (paused != value)
			{
				paused = value;
				OnPauseChanged();
			}
			
		}
	}

	/// <summary>
	/// Instance of the task manager, where tasks are managed. Set in the editor of Task Manager.
	/// </summary>
	[HideInInspector]
	public CatcherTasksManager CatcherTasksManager;
	/// <summary>
	/// Groups of tasks, through which this catcher iterates.
	/// </summary>
	[SerializeField]
	private CatcherTasksGroup[] tasksGroups;
	public CatcherTasksGroup[] TasksGroups
	{
		get
		{
			return tasksGroups;
		}
	}
	/// <summary>
	/// Waypoints followed when alarm is redirected to this catcher.
	/// </summary>
	[SerializeField]
	private TimedWaypoint[] defaultAlarmWaypoints;
	public TimedWaypoint[] DefaultAlarmWaypoints
	{
		get
		{
			return defaultAlarmWaypoints;
		}
	}
	/// <summary>
	/// Time to stand still.
	/// </summary>
	[SerializeField]
	private float defaultGuardTime = 6.0f;
	public float DefaultGuardTime
	{
		get
		{
			return defaultGuardTime;
		}
	}

	/// <summary>
	/// Can be this catcher paused by Game Manager?
	/// </summary>
	[SerializeThis]
	[SerializeField]
	private bool pausable = true;
	/// <summary>
	/// Can be this catcher paused by Game Manager?
	/// </summary>
	public bool IsPausable
	{
		get
		{
			return pausable;
		}
		set
		{
			// GameManager registration follows the flag only on change, so a catcher is never
			// registered twice by this setter.
			if (pausable != value)
			{
				pausable = value;

				if (pausable)
					Singleton<GameManager>.Instance.RegisterPausableEnemy(this);
				else
					Singleton<GameManager>.Instance.UnregisterPausableEnemy(this);
			}
		}
	}

	/// <summary>
	/// Index of the current task group.
	/// </summary>
	[SerializeThis]
	private int taskGroupIdx = 0;
	/// <summary>
	/// Index of the current task group.
	/// </summary>
	public int TaskGroupIdx
	{
		get
		{
			return taskGroupIdx;
		}
	}
	[SerializeThis]
	/// <summary>
	/// Index of the current task.
	/// </summary>
	private int taskIdx = 0;
	/// <summary>
	/// Index of the current task.
	/// </summary>
	public int TaskIdx
	{
		get
		{
			return taskIdx;
		}
	}
	/// <summary>
	/// Indicates switch from one task group to another. 
	/// Gets false, when current index is equal target index.
	/// </summary>
	public bool TaskGroupSwitched
	{
		get
		{
			// The group index catches up in UpdateTask, so this stays true from SetTaskGroup until
			// the next UpdateTask.
			return taskGroupIdx != targetTaskGroupIdx;
		}
	}
	/// <summary>
	/// Index of the task group to switch.
	/// </summary>
	[SerializeThis]
	private int targetTaskGroupIdx = 0;
	/// <summary>
	/// Index of the task to switch.
	/// </summary>
	[SerializeThis]
	private int targetTaskIdx = 0;
	/// <summary>
	/// Indicates, that this catcher is switching from one task to the next.
	/// </summary>
	[SerializeThis]
	private bool taskSwitched = false;
	/// <summary>
	/// Indicates, that this catcher is switching from one task to the next.
	/// </summary>
	public bool TaskSwitched
	{
		get
		{
			return taskSwitched;
		}
	}
	/// <summary>
	/// Is animation of the switching between tasks finished?
	/// </summary>
	[SerializeThis]
	private bool taskUpdateReady = false;
	/// <summary>
	/// Call this function to complete next task update.
	/// </summary>
	public bool TaskUpdateReady
	{
		set
		{
			taskUpdateReady = value;
		}
	}
	/// <summary>
	/// Try to perform update of task index.
	/// </summary>
	public void UpdateTask()
	{
		// A group switch overrides any pending task step: both task indices go back to 0 and the
		// pending step is dropped. This check must come before taskGroupIdx is assigned, because
		// it compares the two group indices.
		if (TaskGroupSwitched)
		{
			taskIdx = targetTaskIdx = 0;
			taskSwitched = taskUpdateReady = false;
		}
		taskGroupIdx = targetTaskGroupIdx;
		
		if (TaskSwitched && taskUpdateReady)
		{
			// Moves one task per ready signal and wraps at the end of the group. With 3 tasks,
			// index 2 goes to 0. The switch ends when the index reaches targetTaskIdx.
			taskIdx += 1;

			if (taskIdx >= CurrentTasksGroup.Tasks.Length)
				taskIdx = 0;

			if (taskIdx == targetTaskIdx)
				taskSwitched = false;

			// The signal is used up, so each step needs a new TaskUpdateReady.
			taskUpdateReady = false;
		}
	}

	/// <summary>
	/// Group of tasks in use.
	/// </summary>
	public CatcherTasksGroup CurrentTasksGroup
	{
		get
		{
			// SetTaskGroup only accepts indices inside tasksGroups, so targetTaskGroupIdx, and
			// with it taskGroupIdx, stays in range.
			return tasksGroups[taskGroupIdx];
		}
	}
	/// <summary>
	/// Current task in use.
	/// </summary>
	public CatcherTask CurrentTask
	{
		get
		{
			return CurrentTasksGroup.Tasks[taskIdx];
		}
	}
	
	public bool ReactToAlarm
	{
		get
		{
			return CurrentTask.ReactToAlarm;
		}
	}
	/// <summary>
	/// Switch to the next task in the current task group.
	/// </summary>
	public void NextTask()
	{
		// The target wraps within the current group. Two calls before UpdateTask move the target
		// by two, and UpdateTask then walks through each task in between.
		targetTaskIdx += 1;
		if (targetTaskIdx >= CurrentTasksGroup.Tasks.Length)
			targetTaskIdx = 0;
		taskSwitched = true;
	}
	/// <summary>
	/// Switch to the specified task group.
	/// </summary>
	/// <param name="idx">Task group to switch to.</param>
	public void SetTaskGroup(int idx)
	{
		// Out-of-range indices are ignored without any change.
		if (idx >= 0 && idx < tasksGroups.Length)
			targetTaskGroupIdx = idx;
	}

	/// <summary>
	/// Maximum speed for navigation.
	/// </summary>
	[SerializeField]
	private float walkSpeed = 0.9f;
	/// <summary>
	/// Walking speed of this catcher.
	/// </summary>
	public float WalkSpeed
	{
		get
		{
			return walkSpeed;
		}
	}
	/// <summary>
	/// Actual navigation speed.
	/// </summary>
	[SerializeField]
	private float runSpeed = 1.8f;
	/// <summary>
	/// Running speed of the catcher.
	/// </summary>
	public float RunSpeed
	{
		get
		{
			return runSpeed;
		}
	}
	/// <summary>
	/// Indicates, that this catcher is running.
	/// </summary>
	[SerializeThis]
	private bool running = false;
	/// <summary>
	/// Indicates, that this catcher is running.
	/// </summary>
	public bool Running
	{
		get
		{
			return running;
		}
		set
		{
			if (running != value)
			{
				running = value;
				// Speed and animation blend are recalculated only when the running state changes.
				UpdateCurrentSpeed();
			}
		}
	}
	/// <summary>
	/// Current speed - an average value between walking and running speeds.
	/// </summary>
	[SerializeThis]
	private float currentSpeed;
	/// <summary>
	/// Current speed - an average value between walking and running speeds.
	/// Its value is applied to <b>CharacterMovement.MoveSpeed</b>.
	/// </summary>
	public float CurrentSpeed
	{
		get
		{
			return currentSpeed;
		}
		set
		{
			if (currentSpeed != value)
			{
				currentSpeed = value;
				// The value is pushed to Movement only on change.
				Movement.MoveSpeed = currentSpeed;
			}
		}
	}
	/// <summary>
	/// Current intruder. Set to null, when null.
	/// </summary>
	[SerializeThis]
	private Sellerio intruder;
	/// <summary>
	/// Current intruder. Set to null, when loses focus on him or catcher stops towards him.
	/// </summary>
	public Sellerio Intruder
	{
		get
		{
			return intruder;
		}
		private set
		{
			intruder = value;
		}
	}
	/// <summary>
	/// Light, which is turned off, when this catcher sees intruder or on, when he doesn't.
	/// This corresponds with eye of robot.
	/// </summary>
	[SerializeField]
	private GameObject eyeLight;

	/// <summary>
	/// Audio for evil laughter, which plays when player is caught.
	/// </summary>
	[SerializeField]
	private AudioSource audioLaughterEvil;
	/// <summary>
	/// Audio for footsteps.
	/// </summary>
	[SerializeField]
	private AudioSource audioFootsteps;
	/// <summary>
	/// Audio for "Hey!".
	/// </summary>
	[SerializeField]
	private AudioSource audioHey;
	/// <summary>
	/// Audio for the sound, when catcher is caught by the player.
	/// </summary>
	[SerializeField]
	private AudioSource audioIdle;
	/// <summary>
	/// Audio for electrical taser.
	/// </summary>
	[SerializeField]
	private AudioSource audioTaser;
	/// <summary>
	/// Audio for evil laughter, which plays when player is caught.
	/// </summary>
	public AudioSource AudioLaughterEvil
	{
		get
		{
			return audioLaughterEvil;
		}
	}
	/// <summary>
	/// Audio for footsteps.
	/// </summary>
	public AudioSource AudioFootsteps
	{
		get
		{
			return audioFootsteps;
		}
	}
	/// <summary>
	/// Audio fop "Hey!" when catcher pursues Sellerio.
	/// </summary>
	public AudioSource AudioHey
	{
		get
		{
			return audioHey;
		}
	}
	/// <summary>
	/// Audio for the sound, when catcher is caught by the player.
	/// </summary>
	public AudioSource AudioIdle
	{
		get
		{
			return audioIdle;
		}
	}
	/// <summary>
	/// Audio for electrical taser.
	/// </summary>
	public AudioSource AudioTaser
	{
		get
		{
			return audioTaser;
		}
	}
	/// <summary>
	/// Indicates state of guard due to alarm received.
	/// It turns to true, when this catcher reacts to alarm and session is not in alarmed state.
	/// By default it set to false and clears only when alarm is gone and catcher's state is changed to normal state.
	/// </summary>
	[SerializeThis]
	private bool alarmed = false;
	/// <summary>
	/// Indicates state of guard due to alarm received.
	/// It turns to true, when this catcher reacts to alarm and session is not in alarmed state.
	/// By default it set to false and clears only when alarm is gone and catcher's state is changed to normal state.
	/// </summary>
	public bool Alarmed
	{
		get
		{
			return alarmed;
		}
		set
		{
			alarmed = value;
		}
	}
	/// <summary>
	/// Position of the alarm.
	/// </summary>
	[SerializeThis]
	private Vector3 alarmPosition = new Vector3();
	/// <summary>
	/// Position of the alarm.
	/// </summary>
	public Vector3 AlarmPosition
	{
		get
		{
			return alarmPosition;
		}
		private set
		{
			alarmPosition = value;
		}
	}

	/// <summary>
	/// Position of the last seen intruder.
	/// </summary>
	[SerializeThis]
	private Vector3 lastIntruderPos = new Vector3();
	/// <summary>
	/// Position of the last seen intruder. 
	/// It has same value (Vector3.zero), when there's no intruder found.
	/// </summary>
	public Vector3 LastIntruderPos
	{
		get
		{
			return lastIntruderPos;
		}
		set
		{
			lastIntruderPos = value;
		}
	}
	/// <summary>
	/// Indicates that catcher is locked in charger.
	/// </summary>
	[SerializeThis]
	private bool lockedInCharger = false;
	/// <summary>
	/// Indicates that catcher is locked in charger.
	/// </summary>
	public bool LockedInCharger
	{
		get
		{
			return lockedInCharger;
		}
		set
		{
			lockedInCharger = value;
		}
	}
	/// <summary>
	/// If this flag is true, then catcher can't perform any actions, but simple standing still. 
	/// This flag resets to false only by Revive method of <b>CatcherStunAI</b> 
	/// after some amount of time catcher is standing still.
	/// </summary>
	[SerializeThis]
	private bool isStunned = false;
	/// <summary>
	/// If this flag is true, then catcher can't perform any actions, but simple standing still. 
	/// </summary>
	public bool IsStunned
	{
		get
		{
			return isStunned;
		}
		private set
		{
			isStunned = value;
		}
	}

	/// <summary>
	/// Component used to move this catcher.
	/// </summary>
	public CharacterMovement Movement
	{
		get;
		private set;
	}

	/// <summary>
	/// Component used to rotate this catcher.
	/// </summary>
	public CharacterRotation Rotation
	{
		get;
		private set;
	}

	/// <summary>
	/// Animator component.
	/// </summary>
	public Animator Animator
	{
		get;
		private set;
	}
	/// <summary>
	/// Detection of Wobos.
	/// </summary>
	public SellerioDetection SellerioDetector
	{
		get;
		private set;
	}

	/// <summary>
	/// Receiver of AI system animation and sound events.
	/// </summary>
	public AIRuntimeController AIController
	{
		get;
		private set;
	}
	/// <summary>
	/// Receiver of animation and sound events.
	/// </summary>
	public CatcherAIEventsReceiver AnimationEvents
	{
		get;
		private set;
	}

	 /// <summary>
	/// Used to apply switching ragdoll - normal state for different kinds of catchers.
	/// </summary>
	public RagdollSwitcher RagdollSwitcher
	{
		get;
		private set;
	}

	/// <summary>
	/// Applies blinking color to material of light cone.
	/// </summary>
	public ColorBlinking LightConeBlinking
	{
		get;
		private set;
	}

	//hashed variables
	/// <summary>
	/// Hashed variable for animation speed in automatic Animator state machine.
	/// </summary>
	private int AnimVarSpeed { get; set; }
	/// <summary>
	/// Hashed variable indicating ability  to move in state machine.
	/// </summary>
	private int AnimVarMoving { get; set; }
	/// <summary>
	/// Hashed variable indicating guarding in state machine.
	/// </summary>
	private int AnimVarGuard { get; set; }
	/// <summary>
	/// Hashed variable indicating should catcher start capturing/catching in state machine.
	/// </summary>
	private int AnimVarCapture { get; set; }
	/// <summary>
	/// Hashed variable indicating should state machine report catcher´s charging or not.
	/// </summary>
	private int AnimVarCharging { get; set; }
	/// <summary>
	/// Hashed variable indicating state of catcher according to any EMP events.
	/// </summary>
	private int AnimVarStunned { get; set; }

	//serializable fields
	/// <summary>
	/// Automatic animation speed value. Resets each fixed update.
	/// </summary>
	[SerializeThis]
	private float animSpeed;
	/// <summary>
	/// Automatic animation speed value. Resets each fixed update.
	/// </summary>
	public float AnimSpeed
	{
		get
		{
			return animSpeed;
		}
		set
		{
			animSpeed = value;
			// Each Anim* setter keeps the saved field and the Animator parameter equal.
			// OnDeserialized relies on the fields to restore the Animator.
			Animator.SetFloat(AnimVarSpeed, value);
		}
	}
	/// <summary>
	/// Automatic animation move state. Resets each fixed update.
	/// </summary>
	[SerializeThis]
	private bool animMoving = false;
	/// <summary>
	/// Automatic animation move state. Resets each fixed update.
	/// </summary>
	public bool AnimMoving
	{
		get
		{
			return animMoving;
		}
		set
		{
			animMoving = value;
			Animator.SetBool(AnimVarMoving, value);
		}
	}
	/// <summary>
	/// Automatic animation guard state. Resets each fixed update.
	/// </summary>
	[SerializeThis]
	private bool animGuard = false;
	/// <summary>
	/// Automatic animation guard state. Resets each fixed update.
	/// </summary>
	public bool AnimGuard
	{
		get
		{
			return animGuard;
		}
		set
		{
			animGuard = value;
			Animator.SetBool(AnimVarGuard, value);
		}
	}
	/// <summary>
	/// Automatic animation capture state. Resets each fixed update.
	/// </summary>
	[SerializeThis]
	private bool animCapture = false;
	/// <summary>
	/// Automatic animation capture state. Resets each fixed update.
	/// </summary>
	public bool AnimCapture
	{
		get
		{
			return animCapture;
		}
		set
		{
			animCapture = value;
			Animator.SetBool(AnimVarCapture, value);
		}
	}
	/// <summary>
	/// Automatic animation charging state. Resets each fixed update.
	/// </summary>
	[SerializeThis]
	private bool animCharging = false;
	/// <summary>
	/// Automatic animation charging state. Resets each fixed update.
	/// </summary>
	public bool AnimCharging
	{
		get
		{
			return animCharging;
		}
		set
		{
			animCharging = value;
			Animator.SetBool(AnimVarCharging, value);
		}
	}
	/// <summary>
	/// Automatic animation stunned state.
	/// </summary>
	[SerializeThis]
	private bool animStunned = false;
	/// <summary>
	/// Automatic animation stunned state.
	/// </summary>
	public bool AnimStunned
	{
		get
		{
			return animStunned;
		}
		set
		{
			animStunned = value;
			Animator.SetBool(AnimVarStunned, value);
		}
	}
	//serializable fields

	/// <summary>
	/// Called when data was deserialized.
	/// </summary>
	protected void OnDeserialized()
	{
		// Start skips registration while deserializing, so restored pausable catchers register
		// here instead.
		if (pausable)
			Singleton<GameManager>.Instance.RegisterPausableEnemy(this);

		// Animator parameters are pushed again from the restored fields so the animator matches
		// the loaded state.
		Animator.SetFloat(AnimVarSpeed, animSpeed);
		Animator.SetBool(AnimVarMoving, animMoving);
		Animator.SetBool(AnimVarGuard, animGuard);
		Animator.SetBool(AnimVarCapture, animCapture);
		Animator.SetBool(AnimVarCharging, animCharging);
		Animator.SetBool(AnimVarStunned, animStunned);

		// Pause effects are reapplied only for a catcher restored as paused. An unpaused one keeps
		// the normal animator speed and an enabled AI.
		if (paused)
			OnPauseChanged();
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		// Components are cached before anything below reads Movement or Animator.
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

		// When loading a save, the defaults below would overwrite the restored alarm state and
		// speed.
		if (this.IsBeingDeserialized())
			return;

		Alarmed = false;
		// This also sets Movement.MoveSpeed through the CurrentSpeed setter.
		CurrentSpeed = WalkSpeed;
	}

	// Use this for initialization
	protected virtual void Start()
	{
		// Event handlers are registered even while deserializing. Only the EventManager ones are
		// unregistered in OnDestroy.
		EventManager.Register <IntruderFoundAlarmEvent>(IntruderFound);
		EventManager.Register <CancelAlarmEvent>(AlarmCancelled);
		AnimationEvents.Step += AnimationEvents_Step;
		AnimationEvents.Idle += AnimationEvents_Idle;
		RagdollSwitcher.RagdollChanged += RagdollSwitcher_RagdollChanged;

		if (this.IsBeingDeserialized())
			return;

		if (pausable)
			Singleton<GameManager>.Instance.RegisterPausableEnemy(this);
	}

	void RagdollSwitcher_RagdollChanged(object sender, System.EventArgs e)
	{
		// Sight is turned off on entering ragdoll. Leaving ragdoll does not turn it back on here.
		if (RagdollSwitcher.Ragdoll)
		{
			DisableSight();
		}
	}

	void AnimationEvents_Step(object sender, System.EventArgs e)
	{
		if (AudioFootsteps != null)
		{
			AudioFootsteps.Play();
		}
	}

	void AnimationEvents_Idle(object sender, System.EventArgs e)
	{
		if (AudioIdle != null)
		{
			AudioIdle.Play();
		}
	}

	/// <summary>
	/// Called on this object destroying to free injected delegates, employed in this class from this class.
	/// </summary>
	protected virtual void OnDestroy()
	{
		EventManager.Unregister <IntruderFoundAlarmEvent>(IntruderFound);
		EventManager.Unregister <CancelAlarmEvent>(AlarmCancelled);
	}

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	protected virtual void Update()
	{
		// Detection is frozen while a level loads and while paused.
		if (LevelSerializer.IsDeserializing)
			return;

		if (Paused)
			return;

		var detection = SellerioDetector.GetDetectionRate();

		// Detection uses two thresholds. An intruder is taken only at a full rate of 1 and dropped
		// only at 0, and anything in between keeps the current state. Each change fires one
		// detected or undetected event.
		if (Intruder == null)
		{
			if (detection.Rate >= 1.0f)
			{
				Intruder = detection.Sellerio;

				EventManager.FireEvent<IntruderDetectedAlarmEvent>(
					new IntruderDetectedAlarmEvent(this, detection.Sellerio.CachedTransform.position));
			}
		}
		else
		{
			if (detection.Rate <= 0.0f)
			{
				Intruder = null;

				EventManager.FireEvent<IntruderUndetectedAlarmEvent>(
					new IntruderUndetectedAlarmEvent(this, Vector3.zero));
			}
			else if (Intruder != detection.Sellerio)
			{
				// Switching to a different Sellerio while detection stays above 0 fires no event.
				Intruder = detection.Sellerio;
			}
		}

		// The light cone blinks while detection is building, before an intruder is locked, and
		// only for a followable Sellerio.
		if (detection.TimeRate > 0.0f && Intruder == null && detection.Sellerio != null && detection.Sellerio.IsFollowable)
		{
			if (!LightConeBlinking.IsEnabled)
			{
				LightConeBlinking.IsEnabled = true;
			}

		}
		else if (LightConeBlinking.IsEnabled)
		{
			LightConeBlinking.IsEnabled = false;
		}

		// The last position is kept when the intruder is lost or not followable. It is not reset
		// here.
		if (Intruder != null && Intruder.IsFollowable)
			LastIntruderPos = Intruder.CachedTransform.position;
	}

	/// <summary>
	/// Disable light, which is processed as sight of Sellerio-catcher.
	/// </summary>
	public void DisableSight()
	{
		if (null != eyeLight)
			eyeLight.SetActive(false);
	}

	/// <summary>
	/// Enable light, which is processed as sight ob Sellerio-catcher.
	/// </summary>
	public void EnableSight()
	{
		if (null != eyeLight)
			eyeLight.SetActive(true);
	}

	/// <summary>
	/// Internal method - called when alarm is launched.
	/// </summary>
	private void IntruderFound(IntruderFoundAlarmEvent data)
	{
		// Alarms are ignored if the current task does not react to them. While already alarmed,
		// the first alarm position is kept.
		if (!ReactToAlarm)
			return;

		if (Alarmed)
			return;

		alarmPosition = data.Position;
		Alarmed = true;
	}

	/// <summary>
	/// Internal method - called when alarm is cancelled.
	/// </summary>
	private void AlarmCancelled(CancelAlarmEvent data)
	{
		if (Alarmed == false)
			return;

		Alarmed = false;
	}

	private void UpdateCurrentSpeed()
	{
		// Outside play mode the Running setter changes only the flag.
		if (!Application.isPlaying)
			return;

		float targetSpeed;

		if (Running)
		{
			targetSpeed = RunSpeed;
		}
		else
		{
			targetSpeed = WalkSpeed;
		}

		CurrentSpeed = targetSpeed;

		// With walk 0.9 and run 1.8, walking gives (0.9-0.9)/0.9 = 0 and running gives
		// (1.8-0.9)/0.9 = 1.
		AnimSpeed = (targetSpeed - WalkSpeed)/(RunSpeed - WalkSpeed);
	}

	private void OnPauseChanged()
	{
		// In ragdoll the pause flag still changes, but the animator, movement and AI are left
		// untouched in either direction.
		if (RagdollSwitcher.Ragdoll)
			return;

		// Speed 0 freezes the animation in place, and disabling the AI controller stops its state
		// updates.
		Animator.speed = Paused ? 0.0f : 1.0f;
		Movement.Paused = Paused;
		AIController.enabled = !Paused;
	}

	#region IDestroyableEnemy Members

	/// <summary>
	/// Pause playing.
	/// </summary>
	public void Pause()
	{
		Paused = true;
	}

	/// <summary>
	/// Unpause playing.
	/// </summary>
	public void Unpause()
	{
		Paused = false;
	}

	#endregion

	#region IChargeable Members

	public void DestroyByTesla()
	{
		// The catcher is only stunned here and is not destroyed.
		IsStunned = true;
	}

	#endregion

	#region ICanFollowPath Members

	Transform ICanFollowPath.CachedTransform
	{
		get 
		{ 
			// Explicit interface member that exposes the cached transform from the base class.
			return base.CachedTransform;
		}
	}

	#endregion
}
