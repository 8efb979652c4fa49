/*
 * Flying enemy with a single fly speed that mirrors its speed and moving flag into an Animator,
 * and registers with the GameManager so it is paused with the other enemies. Awake caches the
 * movement, rotation and animator components and hashes the parameter names before any animator
 * value is written. On a fresh spawn it pushes FlySpeed into Movement. After deserialization it
 * skips that step, and OnDeserialized replays the stored animator values instead. Pausing freezes
 * both the Animator and the movement component.
 */
using UnityEngine;

/// <summary>
/// Flying enemy that moves at a set speed and can be paused along with the other enemies.
/// </summary>
public class Overseer : BaseMachine<OverseerState>, IPausableEnemy
{
	/// <summary>
	/// Flight sound's AudioSource
	/// </summary>
	public AudioSource audioJets;
	/// <summary>
	/// Speed at which the Overseer moves
	/// </summary>
	[SerializeField()]
	[SerializeThis()]
	private float flySpeed = 0.9f;
	public float FlySpeed
	{
		get { return flySpeed; }
		set
		{
			// Assigning the same value skips the update, so Movement is not rewritten needlessly.
			if (flySpeed != value)
			{
				flySpeed = value;
				UpdateCurrentSpeed();
			}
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
	protected override void OnDeserialized()
	{
		base.OnDeserialized();
		Animator.SetFloat(AnimVarSpeed, animSpeed);
		Animator.SetBool(AnimVarMoving, animMoving);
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
			// Forwarding to Movement dereferences it, so this needs Awake to have assigned the
			// component.
			if (currentSpeed != value)
			{
				currentSpeed = value;
				Movement.MoveSpeed = currentSpeed;
			}
		}
	}
	private void UpdateCurrentSpeed()
	{
		// The components are only assigned in Awake, so outside play mode the update is skipped.
		if (!Application.isPlaying)
		{
			return;
		}

		CurrentSpeed = FlySpeed;
		// There is only one speed, so the blend is fixed at 1. Catcher's formula gives the same
		// value when running: (1.8 - 0.9) / (1.8 - 0.9) = 1.
		AnimSpeed = 1;
	}
	protected override void Awake()
	{
		base.Awake();
		Movement = GetComponent<CharacterMovement>();
		Rotation = GetComponent<CharacterRotation>();
		Animator = GetComponentInChildren<Animator>();

		AnimVarMoving = Animator.StringToHash("Moving");
		AnimVarSpeed = Animator.StringToHash("Speed");

		// Returning here keeps the currentSpeed restored by deserialization.
		if (this.IsBeingDeserialized())
		{
			return;
		}

		CurrentSpeed = FlySpeed;
	}
	void Start()
	{
		Singleton<GameManager>.Instance.RegisterPausableEnemy(this);
	}

	protected override void UpdateGame()
	{
		base.UpdateGame();
	}


	protected override void OnPauseChanged()
	{
		Animator.speed = Paused ? 0 : 1;
		Movement.Paused = Paused;
	}

	#region IPausableEnemy Members

	public bool IsPausable
	{
		get
		{
			return true;
		}
		// The setter ignores its value, so the Overseer always reports itself as pausable.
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
