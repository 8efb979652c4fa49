using System;
using UnityEngine;

/// <summary>
/// Guard robot, patrols waypoints and watches for intruders
/// </summary>
public class Catcher : BaseMachine<CatcherState>, IPausableEnemy
{
	/// <summary>
	/// If Sellerio gets this close to catcher is no longer able to run away and needs to tazer him
	/// </summary>
	public const float TazeDistance = 1.2f;
	/// <summary>
	/// Square of the taze distance
	/// </summary>
	public const float TazeDistanceSqr = TazeDistance * TazeDistance;

	/// <summary>
	/// The audio to play when catching sellerio
	/// </summary>
	public AudioSource audioLaughterEvil;

	/// <summary>
	/// Footsteps audios source
	/// </summary>
	public AudioSource audioFootsteps;
	/// <summary>
	/// Hey audio source
	/// </summary>
	public AudioSource audioHey;
	/// <summary>
	/// Idle sounds audio source
	/// </summary>
	public AudioSource audioIdle;

	/// <summary>
	/// Waypoints to follow when patrolling
	/// </summary>
	public TimedWaypoint[] Waypoints;
	/// <summary>
	/// Waypoints to follow when in alarm mode
	/// </summary>
	public TimedWaypoint[] AlarmWaypoints;

	/// <summary>
	/// Charger to recharge at (if any is assigned
	/// </summary>
	[SerializeField()]
	private Charger useCharger;

	/// <summary>
	/// GameObject for the eye light cone
	/// </summary>
	[SerializeField()]
	private GameObject eyeLight;

	/// <summary>
	/// Flags with who detected the intruder
	/// </summary>
	[Flags()]
	private enum DetectedBy
	{
		/// <summary>
		/// Bit flags, so intruderDetection can record sight and sound at once and drop each one
		/// separately.
		/// </summary>
		None = 0,
		Sight = 1,
		Sound = 2,
		AllSensors = Sight | Sound
	};

	/// <summary>
	/// Speed at which it moves when 
	/// </summary>
	[SerializeField()]
	[SerializeThis()]
	private float walkSpeed = 0.9f;
	/// <summary>
	/// Speed at which it moves when 
	/// </summary>
	[SerializeThis()]
	[SerializeField()]
	private float runSpeed = 1.8f;
	/// <summary>
	/// Should the Catcher respond to alarm signals from the GameManager
	/// </summary>
	public bool ReactToAlarm = true;
	/// <summary>
	/// How long should the catcher wait at a waypoint (default value if not overriden by waypoint)
	/// </summary>
	public float DefaultGuardTime = 6.0f;
	/// <summary>
	/// Is the Catcher currently in patrol mode (cycle through waypoints until Sellerio is seen)
	/// </summary>
	[SerializeThis()]
	public bool Patrol = true;
	/// <summary>
	/// Whether to patrol after the alarm has been cancelled
	/// </summary>
	public bool PatrolAfterAlarm = true;

	/// <summary>
	/// Speed at which the Catcher normally moves through waypoints
	/// </summary>
	public float WalkSpeed
	{
		// Setting a different value recomputes CurrentSpeed and AnimSpeed; setting the same value
		// does nothing.
		get { return walkSpeed; }
		set
		{
			if (walkSpeed != value)
			{
				walkSpeed = value;
				UpdateCurrentSpeed();
			}
		}
	}

	/// <summary>
	/// Speed at which the Catcher normally moves through waypoints when in alarm mode
	/// </summary>
	public float RunSpeed
	{
		get { return runSpeed; }
		set
		{
			if (runSpeed != value)
			{
				runSpeed = value;
				UpdateCurrentSpeed();
			}
		}
	}

	/// <summary>
	/// Which charger to use to recharge the battery
	/// </summary>
	public Charger UseCharger
	{
		get { return useCharger; }
	}

	[SerializeThis()]
	private int curWP;
	/// <summary>
	/// Index of the current waypoint (if patrolling)
	/// </summary>
	public int CurWP
	{
		get
		{
			return curWP;
		}
		set
		{
			curWP = value;
		}
	}

	[SerializeThis()]
	private bool alarmed;
	/// <summary>
	/// Is Catcher in alarmed mode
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
	/// Tracks within the Detection Rate from the SellerioDetection script attached to Catcher.
	/// </summary>
	[SerializeThis]
	private SellerioDetectionRate alertness;

	public SellerioDetectionRate Alertness
	{
		get
		{
			return alertness;
		}
		private set
		{
			alertness = value;
		}
	}
	/// <summary>
	/// Movement script component
	/// </summary>
	public CharacterMovement Movement
	{
		get;
		private set;
	}

	/// <summary>
	/// Rotation script component
	/// </summary>
	public CharacterRotation Rotation
	{
		get;
		private set;
	}

	public Animator Animator
	{
		get;
		private set;
	}

	public SellerioDetection SellerioDetector
	{
		get;
		private set;
	}

	#region Animation Variables
	private int AnimVarSpeed
	{
		get;
		set;
	}

	private int AnimVarMoving
	{
		get;
		set;
	}

	private int AnimVarGuard
	{
		get;
		set;
	}

	private int AnimVarCapture
	{
		get;
		set;
	}

	private int AnimVarCharging
	{
		get;
		set;
	}

	[SerializeThis()]
	private float animSpeed;
	public float AnimSpeed
	{
		get
		{
			return animSpeed;
		}
		set
		{
			animSpeed = value;
			// The animator parameter is set on every assignment; the field keeps the value so
			// OnDeserialized can push it back after a load.
			Animator.SetFloat(AnimVarSpeed, value);
		}
	}

	[SerializeThis()]
	private bool animMoving;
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

	[SerializeThis()]
	private bool animGuard;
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

	[SerializeThis()]
	private bool animCapture;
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

	[SerializeThis()]
	private bool animCharging;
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
	/// The animator does not keep its parameters across a load, so the saved values are pushed back
	/// here. This relies on the hashes set in Awake.
	/// </summary>
	protected override void OnDeserialized()
	{
		base.OnDeserialized();
		Animator.SetFloat(AnimVarSpeed, animSpeed);
		Animator.SetBool(AnimVarMoving, animMoving);
		Animator.SetBool(AnimVarGuard, animGuard);
		Animator.SetBool(AnimVarCapture, animCapture);
		Animator.SetBool(AnimVarCharging, animCharging);
	}
	#endregion Animation Variables

	[SerializeThis()]
	private float currentSpeed;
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
				Movement.MoveSpeed = currentSpeed;
			}
		}
	}

	[SerializeThis()]
	private Sellerio intruder;
	/// <summary>
	/// Sellerio that has been detected as an intruder (if any)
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

	[SerializeThis()]
	private Vector3 alarmPosition;
	/// <summary>
	/// Position of the alram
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

	[SerializeThis()]
	private Vector3 lastIntruderPos;
	/// <summary>
	/// Last known position of the intruder (if any)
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

	[SerializeThis()]
	private DetectedBy intruderDetection;
	[SerializeThis()]
	private DetectedBy enabledSensors;
	[SerializeThis()]
	private bool running;
	/// <summary>
	/// Is the Catcher currently running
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
				UpdateCurrentSpeed();
			}
		}
	}

	private void UpdateCurrentSpeed()
	{
		// Outside play mode the setters only store the value. Movement and Animator are assigned
		// in Awake and may not be set yet.
		if (!Application.isPlaying)
		{
			return;
		}

		float val;
		if (Running)
		{
			val = RunSpeed;
		}
		else
		{
			val = WalkSpeed;
		}

		CurrentSpeed = val;
		// Maps the speed to 0 when walking and 1 when running. With 0.9 and 1.8, running gives
		// (1.8 - 0.9) / (1.8 - 0.9) = 1. RunSpeed must differ from WalkSpeed, or the result is
		// NaN.
		AnimSpeed = (val - WalkSpeed) / (RunSpeed - WalkSpeed);
	}

	/// <summary>
	/// For use when the charging sound effect is played
	/// </summary>
	protected internal AudioSource TaserAudio;

	protected override void Awake()
	{
		base.Awake();

		TaserAudio = GetComponent<AudioSource>();
		Movement = GetComponent<CharacterMovement>();
		Rotation = GetComponent<CharacterRotation>();
		Animator = GetComponentInChildren<Animator>();
		SellerioDetector = GetComponent<SellerioDetection>();

		// The hashes are computed before the deserialization check because OnDeserialized needs
		// them on the restore path too.
		AnimVarMoving = Animator.StringToHash("Moving");
		AnimVarSpeed = Animator.StringToHash("Speed");
		AnimVarGuard = Animator.StringToHash("Guard");
		AnimVarCapture = Animator.StringToHash("Capture");
		AnimVarCharging = Animator.StringToHash("Charging");

		// On a restore, the defaults below would overwrite the loaded sensors, waypoint and speed.
		if (this.IsBeingDeserialized())
		{
			return;
		}

		intruderDetection = DetectedBy.None;
		enabledSensors = DetectedBy.AllSensors;

		// -1 means no waypoint index has been reached yet.
		CurWP = -1;
		Alarmed = false;
		CurrentSpeed = WalkSpeed;
	}

	void Start()
	{
		// Registration runs on the restore path as well, so loaded catchers still pause and hear
		// alarms.
		Singleton<GameManager>.Instance.RegisterPausableEnemy(this);

		EventManager.Register<IntruderFoundAlarmEvent>(IntruderFound);
		EventManager.Register<CancelAlarmEvent>(AlarmCancelled);

		if (this.IsBeingDeserialized())
		{
			return;
		}

		// Charging is chosen only for an assigned charger that is powered and not broken;
		// otherwise it starts guarding.
		if (useCharger != null && useCharger.IsPowered && !useCharger.IsBroken)
		{
			ChangeState(GetState<CatcherCharging>());
		}
		else
		{
			ChangeState(GetState<CatcherGuardAtWP>());
		}
	}

	protected override void UpdateGame()
	{
		// Detection is not polled while paused, but base.UpdateGame still runs every frame.
		if (!Paused)
		{
			if (SellerioDetector != null)
			{
				Alertness = SellerioDetector.GetDetectionRate();
			}

			if (CurrentState != null)
			{
				CurrentState.CheckSellerioDetection();
			}
		}

		base.UpdateGame();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unregistering stops the event manager from calling back into a destroyed catcher.
		EventManager.Unregister<IntruderFoundAlarmEvent>(IntruderFound);
		EventManager.Unregister<CancelAlarmEvent>(AlarmCancelled);
	}

	protected override void Detected(Sensor sensor, GameObject other)
	{
		Debug.Log("Catcher -> Detected.\n");

		DetectedBy detectedBy = GetSensorType(sensor);
		// A sensor switched off by DisableSight is ignored. An unknown sensor type maps to None,
		// so it is always ignored here.
		if ((detectedBy & enabledSensors) == 0)
		{
			return;
		}

		Sellerio sellerio = other.GetComponent<Sellerio>();
		if (sellerio == null)
		{
			return;
		}

		// If currently have an intruder a different Sellerio can't trump him
		if (Intruder != null && Intruder != sellerio)
		{
			return;
		}

		// The "hey" cue plays on every detection of the tracked Sellerio, including one from a
		// second sensor.
		if (audioIdle != null && audioIdle.clip != null && audioIdle.isPlaying)
			audioIdle.Stop();
		if (audioHey != null && audioHey.clip != null)
			audioHey.PlayDelayed(0f);

		// Sensors add up, but HandleIntruder fires only when the intruder is first acquired.
		intruderDetection |= detectedBy;
		if (Intruder == null)
		{
			Intruder = sellerio;
			LastIntruderPos = sellerio.CachedTransform.position;
			CurrentState.HandleIntruder();
		}
	}

	protected override void Undetected(Sensor sensor, GameObject other)
	{
		Debug.Log("Catcher -> Undetected.\n");

		// If we don't have an intruder the rest of this function is useless
		if (Intruder == null)
		{
			return;
		}

		Sellerio sellerio = other.GetComponent<Sellerio>();
		if (sellerio == null)
		{
			return;
		}

		if (Intruder == sellerio)
		{
			// Only this sensor's flag is cleared. The intruder is dropped once no sensor sees him;
			// LastIntruderPos keeps its last value.
			intruderDetection &= ~(GetSensorType(sensor));

			if (intruderDetection == DetectedBy.None)
			{
				Intruder = null;
			}
		}
	}

	private DetectedBy GetSensorType(Sensor sensor)
	{
		if (sensor is SoundSensor)
		{
			return DetectedBy.Sound;
		}
		else if (sensor is SightSensor)
		{
			return DetectedBy.Sight;
		}

		return DetectedBy.None;
	}

	private void IntruderFound(IntruderFoundAlarmEvent data)
	{
		// Repeated alarms are ignored while alarmed, so AlarmPosition keeps the first position.
		if (!ReactToAlarm || Alarmed)
		{
			return;
		}

		AlarmPosition = data.Position;
		Alarmed = true;
		Running = true;
		// With no alarm waypoints the current state continues, only at running speed. Resetting
		// CurWP to -1 restarts the waypoint index.
		if (AlarmWaypoints.Length > 0)
		{
			CurWP = -1;
			ChangeState(GetState<CatcherMoveToNextWP>());
		}
	}

	private void AlarmCancelled(CancelAlarmEvent data)
	{
		if (!Alarmed)
		{
			return;
		}

		// Leaving alarm mode does not change the current state; it only sets speed and the Patrol
		// flag.
		Alarmed = false;
		Running = false;
		Patrol = PatrolAfterAlarm;
	}

	public void DisableSight()
	{
		enabledSensors &= ~DetectedBy.Sight;
		eyeLight.SetActive(false);
	}

	public void EnableSight()
	{
		enabledSensors |= DetectedBy.Sight;
		eyeLight.SetActive(true);
	}

	protected override void OnPauseChanged()
	{
		// Animator speed 0 freezes the animation in place instead of stopping it.
		Animator.speed = Paused ? 0 : 1;
		Movement.Paused = Paused;
	}

	#region IPausableEnemy Members

	/// <summary>
	/// Always pausable; assignments to this property are ignored.
	/// </summary>
	public bool IsPausable
	{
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
}
