using UnityEngine;

/// <summary>
/// Wobling prop.
/// </summary>
public class WoblingProp : GameBaseBehaviour, IScriptedMovementTarget
{
	/// <summary>
	/// Movement property.
	/// </summary>
	public CharacterMovement Movement { get { return movement; } }
	/// <summary>
	/// Move speed.
	/// </summary>
	[SerializeField]
	private float moveSpeed = 1.0f;
	private CharacterMovement movement;
	/// <summary>
	/// Movement script.
	/// </summary>
	public ScriptedMovement MovementScript { get { return movementScript; } }
	/// <summary>
	/// Movement script.
	/// </summary>
	private ScriptedMovement movementScript;

	[SerializeField]
	private GameObject firstDoorObj;
	[SerializeField]
	private GameObject secondDoorObj;
	private IDoor firstDoor;
	private IDoor secondDoor;

	/// <summary>
	/// Wobbling prop audio.
	/// </summary>
	public AudioSource WoblingPropAudio;
	/// <summary>
	/// Indicates that wobbling prop movement is looped.
	/// </summary>
	public bool LoopedMovement;
	/// <summary>
	/// Function called on instance awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		movement = GetComponent<CharacterMovement>();
		movementScript = GetComponent<ScriptedMovement>();
		// Speed is applied once. Later changes to moveSpeed do not reach Movement.
		movement.MoveSpeed = moveSpeed;
		// Door objects are optional. A missing one leaves that door unmanaged.
		firstDoor = firstDoorObj == null ? null : firstDoorObj.GetInterfaceComponent<IDoor>();
		secondDoor = secondDoorObj == null ? null : secondDoorObj.GetInterfaceComponent<IDoor>();

		// Only looped props start moving on their own. Otherwise nothing here starts the script.
		if (LoopedMovement)
		{
			movementScript.enabled = true;
			movementScript.Go(this);
		}
	}
	/// <summary>
	/// Function called on first frame.
	/// </summary>
	void Start()
	{
		if (WoblingPropAudio != null)
			WoblingPropAudio.Play();
	}

	#region IScriptedControllerBase Members

	/// <summary>
	/// Function called on scripted movement starting.
	/// </summary>
	/// <param name="direction">Direction of movement relatively to waypoints order.</param>
	/// <param name="changeState">State can be changed during movement.</param>
	public void ScriptedMovementStarted(int direction, bool changeState)
	{
		
	}
	/// <summary>
	/// Function called on scripted movement from waypoint to the next one.
	/// </summary>
	/// <param name="direction">Direction of movement relatively to waypoints order.</param>
	/// <param name="changeState">State can be changed during movement.</param>
	public void ScriptedMovementNextWP(int direction, int wpIdx, bool changeState)
	{
		int wpsCount = this.MovementScript.WaypointsCount;
		if (firstDoor != null)
		{
			// The first door opens when waypoint 1 is reached going forward, or waypoint 0 going
			// back. It closes once waypoint 2 is reached going forward.
			if ((direction == 1 && wpIdx == 1) || (direction == -1 && wpIdx == 0))
			{
				firstDoor.Open();
			}
			else if (direction == 1 && wpIdx == 2)
			{
				firstDoor.Close();
			}
		}

		if (secondDoor != null)
		{
			// This mirrors the first door from the far end. With 6 waypoints it opens at 5 going
			// forward or 4 going back, and closes at 3 going back.
			if ((direction == 1 && wpIdx == wpsCount - 1) || (direction == -1 && wpIdx == wpsCount - 2))
			{
				secondDoor.Open();
			}
			else if (direction == -1 && wpIdx == wpsCount - 3)
			{
				secondDoor.Close();
			}
		}
	}
	/// <summary>
	/// Function called on scripted movement finishing.
	/// </summary>
	/// <param name="direction">Direction of movement relatively to waypoints order.</param>
	public void ScriptedMovementFinished(int direction)
	{
		// At the end of the run, the door at the end that was reached closes.
		if (direction == 1 && secondDoor != null)
		{
			secondDoor.Close();
		}
		else if (direction == -1 && firstDoor != null)
		{
			firstDoor.Close();
		}
	}

	#endregion

	#region IScriptedMovementTarget Members

	/// <summary>
	/// Indicates, that movement is looped.
	/// </summary>
	/// <returns>Is prop movement looped?</returns>
	public bool IsMovementLooped()
	{
		return LoopedMovement;
	}

	#endregion
}
