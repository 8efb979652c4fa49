using System;
using UnityEngine;

/// <summary>
/// Searchlights -> moves at a constant speed through set of waypoints, if it sees Sellerio moves to him.
/// </summary>
public class SearchLight : BaseMachine<SLState>, IPausableEnemy
{
	/// <summary>
	/// Also the amount the flight height drops by under a low ceiling.
	/// </summary>
	public const float FollowHeight = 1.0f;
	public const float FollowDistance = 3.0f;

	/// <summary>
	/// Audio to play on alert
	/// </summary>
	[SerializeField()]
	private AudioSource audioAlert;
	/// <summary>
	/// Get the AudioSource to play when the SL is an Alert State.
	/// </summary>
	public AudioSource AudioAlert
	{
		get { return audioAlert; }
	}

	/// <summary>
	/// Waypoints to move between
	/// </summary>
	public Transform[] Waypoints;
	/// <summary>
	/// How long the SL should guard at each waypoint
	/// </summary>
	public float GuardWPTime = 5f;
	/// <summary>
	/// Speed its moves during patrol
	/// </summary>
	public float MoveSpeed = 0.5f;
	/// <summary>
	/// If a sellerio is detected, move directly to it
	/// </summary>
	public bool ChaseSellerio = true;
	/// <summary>
	/// Should we check for low ceilings
	/// </summary>
	[SerializeField()]
	protected bool checkLowCeiling = true;

	/// <summary>
	/// Object that represents detection area (may be the same as other collider)
	/// </summary>
	[SerializeField()]
	protected TriggerHelper detector;

	[SerializeField()]
	protected Renderer lightCone;
	/// <summary>
	/// Color displayed on light cone when it detects sellerio.
	/// </summary>
	[SerializeField()]
	protected UnityEngine.Color detectionColor;
	/// <summary>
	/// Get the color displayed on the light cone when it detects sellerio.
	/// </summary>
	public UnityEngine.Color DetectionColor
	{
		get { return detectionColor; }
	}
	/// <summary>
	/// Get the Material for the light cone
	/// </summary>
	public Material LightConeMaterial
	{

		get
		{
			// Reading Renderer.material gives this renderer its own material copy, so color
			// changes affect only this light.
			if (lightCone == null)
			{
				return null;
			}
			return lightCone.material;
		}
	}

	/// <summary>
	/// Used to Check height of ceiling
	/// </summary>
	[SerializeField()]
	protected TriggerHelper lowCeilingChecker;

	/// <summary>
	/// Count of the number of waypoints
	/// </summary>
	public int WaypointsCount
	{
		get
		{
			// Returns 0 when no waypoints are assigned.
			return Waypoints == null ? 0 : Waypoints.Length;
		}
	}

	/// <summary>
	/// CCurrent Waypoint index
	/// </summary>
	[SerializeThis()]
	protected int curWP;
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
				// Without a FlyMovement the speed is only stored.
				if (Movement != null)
				{
					Movement.MoveSpeed = currentSpeed;
				}
			}
		}
	}

	/// <summary>
	/// Movement script component
	/// </summary>
	public FlyMovement Movement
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
	/// <summary>
	/// Sellerio that has been detected as an intruder (if any)
	/// </summary>
	[SerializeThis()]
	protected GameBaseBehaviour intruder;
	public GameBaseBehaviour Intruder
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
	/// Last known position of the intruder (if any)
	/// </summary>
	[SerializeThis()]
	protected Vector3 lastIntruderLoc;
	public Vector3 LastIntruderLoc
	{
		get
		{
			return lastIntruderLoc;
		}
		set
		{
			lastIntruderLoc = value;
		}
	}

	private AnimatedIllumiShader[] shaders;
	public AnimatedIllumiShader[] Shaders
	{
		get {
			return shaders;
		}
	}



	protected override void Awake()
	{
		base.Awake();

		Movement = GetComponent<FlyMovement>();
		Rotation = GetComponent<CharacterRotation>();
		shaders = GetComponentsInChildren<AnimatedIllumiShader>();

		// Handlers are attached before the deserialization check, so restored lights still react
		// to triggers.
		if (detector != null)
		{
			detector.TriggerEnter += detector_TriggerEnter;
			detector.TriggerExit += detector_TriggerExit;
		}
		if (checkLowCeiling && lowCeilingChecker != null)
		{
			lowCeilingChecker.TriggerEnter += lowCeilingChecker_TriggerEnter;
			lowCeilingChecker.TriggerAllExit += lowCeilingChecker_TriggerAllExit;
		}

		if (this.IsBeingDeserialized())
		{
			return;
		}

		// The defaults below run only for a fresh light; a restored one keeps its saved waypoint
		// and speed.
		CurWP = 0;
		CurrentSpeed = MoveSpeed;
	}

	void lowCeilingChecker_TriggerAllExit(TriggerHelper sender, Collider other)
	{
		// Runs only once every collider has left, so overlapping ceilings keep the lowered height.
		Movement.HeightOffset = 0.0f;
	}

	void lowCeilingChecker_TriggerEnter(TriggerHelper sender, Collider other)
	{
		Movement.HeightOffset = -FollowHeight;
	}

	void detector_TriggerExit(TriggerHelper sender, Collider other)
	{
		if (Intruder == null)
		{
			return;
		}

		// Only interested in characters
		Transform p = other.transform.parent;
		if (p == null)
		{
			return;
		}

		// Again only interested in Sellerio characters
		Sellerio sellerio = p.GetComponent<Sellerio>();
		if (sellerio == null)
		{
			return;
		}

		// Only disengage if Sellerio is the one exiting the trigger
		if (Intruder == sellerio)
		{
			// The event is fired before clearing, because it reads the intruder's position.
			EventManager.FireEvent(new IntruderLostAlarmEvent(this, Intruder.CachedTransform.position));
			Intruder = null;
		}
	}

	void detector_TriggerEnter(TriggerHelper sender, Collider other)
	{
		// Only interested in the first one that gets close enough
		if (Intruder != null)
		{
			return;
		}

		// Only interested in characters
		Transform p = other.transform.parent;
		if (p == null)
		{
			return;
		}

		// Again only interested in Sellerio characters
		Sellerio sellerio = p.GetComponent<Sellerio>();
		if (sellerio == null)
		{
			return;
		}

		// Check if intruder is visible
		if (!sellerio.IsFollowable)
		{
			return;
		}

		Intruder = sellerio;
		CheckStateChangeOnIntruder();
	}

	/// <summary>
	/// If the intruder is blocked from view, he stays set but the state does not change. Coming
	/// from SLCheckLastIntruderLoc, the light goes straight to following.
	/// </summary>
	public void CheckStateChangeOnIntruder()
	{
		if (IsIntruderVisible())
		{
			if (CurrentState is SLCheckLastIntruderLoc)
			{
				ChangeState(GetState<SLFollowingIntruder>());
			}
			else
			{
				ChangeState(GetState<SLDetection>());
			}
		}
	}

	public bool IsIntruderVisible()
	{
		if (Intruder == null)
		{
			return false;
		}

		// The ray runs from the detector to 0.5 above the intruder's origin. Mask 1 means only
		// colliders on the Default layer can block the view.
		Vector3 pos = detector.CachedTransform.position;
		Vector3 tPos = Intruder.CachedTransform.position + new Vector3(0, 0.5f, 0);
		Vector3 dir = tPos - pos;
		Vector3 nDir = dir.normalized;
		float dist = dir.magnitude;
		if (Physics.Raycast(pos, nDir, dist, 1))
		{
			return false;
		}
		return true;
	}

	private void Start()
	{
		// Silences the alert audio at start, including a source set to play on awake.
		if (AudioAlert != null)
		{
			AudioAlert.Stop();
		}

		Singleton<GameManager>.Instance.RegisterPausableEnemy(this);

		// A restored light keeps its saved state instead of restarting its patrol.
		if (this.IsBeingDeserialized())
		{
			return;
		}

		ChangeState(GetState<SLMoveToNextWP>());
	}

	public void CancelAlarm()
	{
		// Only clears the shader alert flags; the state and intruder are left as they are.
		for (int i = 0; i < shaders.Length; i++)
		{
			shaders[i].IsAlerted = false;
		}
	}


	protected override void OnPauseChanged()
	{
		// Only movement is paused; this class has no animator to freeze.
		Movement.Paused = Paused;
	}

	#region IPausableEnemy Members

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
