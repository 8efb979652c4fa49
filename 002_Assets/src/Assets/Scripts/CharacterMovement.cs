/*
 * Drives a rigidbody character toward a target point, or through a list of path steps, by applying
 * velocity-change forces in FixedUpdate. MoveTo sets the target, heading and Moving state, and
 * MoveToNextPoint advances currentPathStep and records where a Jump step should take off. While
 * grounded or with gravity off, FixedUpdate steers through the MovementState machine; otherwise it
 * applies its own gravity. The collision callbacks keep a map of ground colliders and their
 * normals, which gives the surface slope. They also record the colliders that block each side, and
 * MoveTo checks these. A caller must call Jump once the state is ReadyToJump, and JumpFinished
 * after the jump.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CharacterMovement : GameBaseBehaviour
{
	private const float MinAreaSqr = 0.001f;
	private const float TargetDistanceTolerance = 0.05f;
	private const float TargetDistanceToleranceSqr = 0.0025000002f;

	/// <summary>
	/// Serves as the distance before the tile edge where a jump starts, the sphere-cast radius in
	/// CheckObstacle, and the ground-ray length in Stop.
	/// </summary>
	private const float JumpDistance = 0.2f;

	/// <summary>
	/// Jump sets the velocity to exactly this vector, with x mirrored by the sign of the direction,
	/// so a leftward jump gives (-3, 4, 0).
	/// </summary>
	private static readonly Vector3 JumpVector = new Vector3(3f, 4f, 0f);

	/// <summary>
	/// Direct steers straight at the target in XZ and can detour around obstacles; any other type
	/// travels the X leg first and then the Z leg.
	/// </summary>
	public CharacterMovementType MovementType;

	public bool AvoidObstacles = true;

	public bool debug;

	private CharacterRotation characterRotation;
	private MovedByBelt movedByBelt;

	[SerializeField]
	private float stepHeight = 0.2f;
	[SerializeField]
	private float slidingSlowdown = 3f;

	[SerializeThis]
	private MovementState state;

	[SerializeThis]
	private Vector3 target;
	[SerializeThis]
	private Vector3? realTarget;

	[SerializeThis]
	private Vector3? avoidanceOrigin;

	[SerializeThis]
	private float moveSpeed;
	[SerializeThis]
	protected float surfaceAngle;
	/// <summary>
	/// Holds a ±1 sign along X or Z; the local variable of the same name in MoveTo is a heading in
	/// degrees instead.
	/// </summary>
	[SerializeThis]
	protected float direction;

	/// <summary>
	/// In axis mode this is true while the X leg is being travelled; it is cleared when the
	/// character turns to travel along Z.
	/// </summary>
	[SerializeThis]
	private bool movingInX;

	[SerializeThis]
	private List<PathStepVector> path;

	[SerializeThis]
	private int currentPathStep;
	/// <summary>
	/// When set, steps are walked from last to first, with each step's Source as the target.
	/// </summary>
	[SerializeThis]
	private bool pathBackwards;

	[SerializeThis]
	private bool shouldJump;
	[SerializeThis]
	private Vector3 jumpSpot;

	/// <summary>
	/// Holds the ±1 X sign of the last requested move; KeepMoving uses it to keep going past the
	/// target.
	/// </summary>
	[SerializeThis]
	private float lastMoveDirection;

	[SerializeThis]
	private bool targetReached;

	public float gravity = 9.81f;
	[SerializeThis]
	private Vector3 moveDirection = new Vector3(1f, 0f, 0f);

	/// <summary>
	/// Holds a one-shot velocity that is added on the next grounded Stopping step and then reset.
	/// </summary>
	[SerializeThis]
	private Vector3 setVelocity = Vector3.zero;
	private Vector3 slidingVelocity;
	[SerializeThis]
	private bool wasFalling = true;
	[SerializeThis]
	protected Vector3 surfaceNormal = Vector3.up;
	/// <summary>
	/// Maps collider instance IDs to ground normals; a non-empty map means OnGround.
	/// </summary>
	private Dictionary<int, Vector3> collidersList;
	/// <summary>
	/// Stores the instance ID of a collider touched at or above stepHeight on that side; 0 means
	/// free.
	/// </summary>
	private int blockedRight;
	private int blockedLeft;
	[SerializeThis]
	private bool justJumped;
	[SerializeThis]
	private bool gravityEnabled;
	[SerializeThis]
	private bool keepMoving;
	private bool stopOnObstacle = true;
	public event EventHandler ColliderHit;

	[SerializeThis]
	private bool paused;
	[SerializeThis]
	private bool slidingEnabled = true;

	[SerializeThis]
	private RotationType rotationType = RotationType.Through180;

	public bool StopOnObstacle
	{
		get { return stopOnObstacle; }
		set { stopOnObstacle = value; }
	}

	public MovementState State
	{
		get { return state; }
	}

	public float MoveSpeed
	{
		get { return moveSpeed; }
		set { moveSpeed = value; }
	}

	public float SurfaceAngle
	{
		get { return surfaceAngle; }
	}

	public bool MovingInX
	{
		get { return movingInX; }
		protected set { movingInX = value; }
	}

	public List<PathStepVector> CurrentPath
	{
		get { return path; }
	}

	public bool TargetReached
	{
		get { return targetReached; }
	}

	public bool SlidingEnabled
	{
		get { return slidingEnabled; }
		set { slidingEnabled = value; }
	}

	public enum MovementDirection
	{
		Left,
		Right
	}

	public bool OnGround
	{
		get
		{
			return collidersList.Count > 0;
		}
	}

	public bool GravityEnabled
	{
		get { return gravityEnabled; }
		set { gravityEnabled = value; }
	}

	public bool KeepMoving
	{
		get { return keepMoving; }
		set { keepMoving = value; }
	}

	public bool Paused
	{
		get { return paused; }
		set
		{
			// Velocity is zeroed only on the transition into pause; FixedUpdate keeps it zero
			// afterwards.
			if (paused != value)
			{
				paused = value;
				if (paused)
				{
					CachedRigidbody.velocity = Vector3.zero;
				}
			}
		}
	}

	private Vector3 Centroid
	{
		get { return CachedTransform.position + JumpDistance * CachedTransform.up; }
	}

	protected override void Awake()
	{
		base.Awake();
		collidersList = new Dictionary<int, Vector3>();
		characterRotation = GetComponent<CharacterRotation>();
		movedByBelt = GetComponent<MovedByBelt>();

		// A deserialized object gets its saved fields back, so the defaults below must not
		// overwrite them.
		if (this.IsBeingDeserialized())
			return;

		GravityEnabled = true;
		MovingInX = true;
	}

	public CharacterMovement.MovementDirection MoveDirection
	{
		get
		{
			if (target.x > CachedTransform.position.x)
				return CharacterMovement.MovementDirection.Right;
			return CharacterMovement.MovementDirection.Left;
		}
	}

	/// <summary>
	/// Returns false only when no way around an obstacle exists or the side toward the target is
	/// blocked, and it calls Stop in both cases. If the character already stands at the point,
	/// measured in X and Z only, it advances the path instead.
	/// </summary>
	public bool MoveTo(Vector3 point, RotationType rotationType = RotationType.Through180, bool rotate = true)
	{
		this.rotationType = rotationType;

		targetReached = false;

		if (IsAt(point))
		{
			MoveToNextPoint();
			return true;
		}

		if (MovementType == CharacterMovementType.Direct && AvoidObstacles)
		{
			var obstacle = CheckObstacle(point);

			if (obstacle != null)
			{
				// When a detour is already under way, only the final destination is replaced; the
				// current detour point stays the target.
				if(realTarget != null)
				{
					realTarget = point;
					return true;
				}

				var closest = obstacle.GetClosestAroundPoint(CachedTransform.position, point, avoidanceOrigin);
				if (closest == null)
				{
					Stop();
					return false;
				}
				realTarget = point;
				avoidanceOrigin = CachedTransform.position;
				target = closest.Value;
			}
			else
			{
				target = point;
				realTarget = null;
			}
		}
		else
		{
			target = point;
			realTarget = null;
		}
		
		float direction;

		if (MovementType == CharacterMovementType.Direct)
		{
			var vector = target - CachedTransform.position;

			// Yaw from +Z toward +X, so (1, 0, 0) gives 90 and (0, 0, 1) gives 0, matching the
			// axis-mode headings below.
			direction = Mathf.Atan2(vector.x, vector.z) * Mathf.Rad2Deg;
		}
		else
		{
			// When X is already within 0.05, the character faces along Z (0 or 180); otherwise it
			// faces 90 for right or 270 for left.
			var dist = Mathf.Abs(target.x - CachedTransform.position.x);
			if (dist < TargetDistanceTolerance)
				direction = target.z > CachedTransform.position.z ? 0 : 180;
			else if (target.x > CachedTransform.position.x)
				direction = 90;
			else
				direction = 270;
		}

		lastMoveDirection = target.x > CachedTransform.position.x ? 1 : -1;

		if (rotate)
			characterRotation.RotateTo(direction, rotationType);

		// The rotation has already been requested, but movement toward a side blocked by a wall
		// collider is refused.
		if(target.x > CachedTransform.position.x && blockedRight != 0 ||
			target.x < CachedTransform.position.x && blockedLeft != 0)
		{
			Stop();
			return false;
		}

		this.state = MovementState.Moving;
		this.MovingInX = true;

		return true;
	}

	public void MoveToPath(List<PathStepVector> path, RotationType rotationType = RotationType.Through180)
	{
		this.rotationType = rotationType;

		this.path = path;
		this.pathBackwards = false;

		MoveToNextPoint(true);
	}

	public void MoveToPathBack(List<PathStepVector> path, RotationType rotationType = RotationType.Through180)
	{
		this.rotationType = rotationType;

		this.path = path;
		this.pathBackwards = true;

		MoveToNextPoint(true);
	}

	/// <summary>
	/// Increments first so that the decrement in MoveToNextPoint lands on the same step, now
	/// targeting its Source. For example, step 3 becomes 4, and the decrement takes it back to 3.
	/// </summary>
	public void MoveCurrentPathBack()
	{
		currentPathStep++;
		this.pathBackwards = true;

		MoveToNextPoint();
	}

	bool IsAffectedByBelt()
	{
		return movedByBelt != null && movedByBelt.IsAffectedByBelt;
	}

	/// <summary>
	/// Checks whether a further step exists in the current direction without changing
	/// currentPathStep.
	/// </summary>
	private bool IsNextPointAvailable()
	{
		if (path == null) return false;

		var next = pathBackwards ? currentPathStep - 1 : currentPathStep + 1;

		if (!pathBackwards && next >= path.Count)
			return false;

		if (pathBackwards && next < 0)
			return false;

		return true;
	}

	/// <summary>
	/// Returns false at the end of the path; with stopOnLast false, the caller decides what
	/// happens, as the KeepMoving branch does. A JumpDown step is accepted only as the first step
	/// of a forward path.
	/// </summary>
	bool MoveToNextPoint(bool first = false, bool stopOnLast = true)
	{
		shouldJump = false;

		if (path == null)
		{
			if (stopOnLast)
				Stop();
			return false;
		}
		
		if(first)
		{
			currentPathStep = pathBackwards ? path.Count - 1 : 0;
		}
		else
		{
			if (pathBackwards)
				currentPathStep--;
			else
				currentPathStep++;
		}

		if (!pathBackwards && currentPathStep >= path.Count)
		{
			if (stopOnLast)
				Stop();
			return false;
		}

		if (pathBackwards && currentPathStep < 0)
		{
			if (stopOnLast)
				Stop();
			return false;
		}

		var pathStep = path[currentPathStep];

		if (pathStep.StepType == PathStepType.JumpDown)
		{
			if (pathBackwards || !first)
			{
				if (stopOnLast)
					Stop();
				return false;
			}
		}

		if (pathStep.StepType == PathStepType.Jump)
		{
			// The take-off spot lies half a tile minus JumpDistance from the step's start tile,
			// toward the other end; with a tileSize of 1 that is 0.3 from its centre.
			shouldJump = true;

			if (!pathBackwards)
			{
				if (pathStep.Destination.x > pathStep.Source.x)
					jumpSpot = pathStep.Source + new Vector3(Singleton<LevelManager>.Instance.tileSize / 2f - JumpDistance, 0, 0);
				else
					jumpSpot = pathStep.Source - new Vector3(Singleton<LevelManager>.Instance.tileSize / 2f - JumpDistance, 0, 0);
			}
			else
			{
				if (pathStep.Destination.x > pathStep.Source.x)
					jumpSpot = pathStep.Destination - new Vector3(Singleton<LevelManager>.Instance.tileSize / 2f - JumpDistance, 0, 0);
				else
					jumpSpot = pathStep.Destination + new Vector3(Singleton<LevelManager>.Instance.tileSize / 2f - JumpDistance, 0, 0);
			}
		}

		// MoveTo's result is ignored here, so a refused move still makes this method return true.
		MoveTo(pathBackwards ? pathStep.Source : pathStep.Destination, rotationType);

		return true;
	}

	/// <summary>
	/// Acts only in ReadyToJump, which FixedUpdate enters at the jump spot, and sets the velocity
	/// to JumpVector by adding the difference.
	/// </summary>
	public void Jump()
	{
		if (state != MovementState.ReadyToJump)
			return;

		direction = target.x > CachedTransform.position.x ? 1 : -1;
		var jumpVelocity = new Vector3(JumpVector.x * direction, JumpVector.y, JumpVector.z);
		var velocityCorrection = jumpVelocity - CachedRigidbody.velocity;
		
		CachedRigidbody.AddForce(velocityCorrection, ForceMode.VelocityChange);

		justJumped = true;
		state = MovementState.Jumping;
	}

	public void JumpFinished()
	{
		state = MovementState.Moving;
	}

	/// <summary>
	/// Sets only Stopping; the next grounded FixedUpdate finishes with Stopped. On a
	/// SlipperySurface found by a short downward ray, horizontal velocity is kept as a sliding
	/// velocity.
	/// </summary>
	public void Stop()
	{
		if (state == MovementState.Stopped)
			return;

		state = MovementState.Stopping;
		path = null;
		shouldJump = false;

		avoidanceOrigin = null;
		realTarget = null;

		slidingVelocity = Vector3.zero;

		RaycastHit hit;
		if (slidingEnabled && Physics.Raycast(CachedTransform.position + new Vector3(0f, 0.1f, 0f), Vector3.down, out hit, JumpDistance, 1 << 23))
		{
			var slippery = hit.collider.GetComponent<SlipperySurface>();
			if (slippery != null)
			{
				slidingVelocity = CachedRigidbody.velocity.SetY(0);
				UpdateSlidingVelocity();
			}
		}
	}

	/// <summary>
	/// The velocity is applied once, on the next grounded step that handles Stopping.
	/// </summary>
	public void SetVelocity(Vector3 velocity)
	{
		setVelocity = velocity;
		state = MovementState.Stopping;
	}

	protected bool IsAt(Vector3 pos)
	{
		if (Mathf.Abs(pos.x - CachedTransform.position.x) < CharacterMovement.TargetDistanceTolerance &&
			Mathf.Abs(pos.z - CachedTransform.position.z) < CharacterMovement.TargetDistanceTolerance)
			return true;

		return false;
	}

	protected bool IsAtTarget()
	{
		return IsAt(target);
	}

	/// <summary>
	/// Sphere-casts from 0.25 above the feet toward the target, over the full distance, and returns
	/// the MovementObstacle above the first hit, or null.
	/// </summary>
	MovementObstacle CheckObstacle(Vector3 target)
	{
		Vector3 direction = (target - CachedTransform.position).normalized;
		float length = (target - CachedTransform.position).magnitude;

		RaycastHit hit;

		if (Physics.SphereCast(CachedTransform.position + new Vector3(0, 0.25f, 0), JumpDistance, direction, out hit, length, 1 << 9))
		{
			return hit.collider.GetComponentInParent<MovementObstacle>();
		}

		return null;
	}

	/// <summary>
	/// ReadyToJump freezes all steering and gravity until Jump is called. The grounded branch
	/// returns early, and only the airborne path applies gravity.
	/// </summary>
	private void FixedUpdate()
	{
		if (LevelSerializer.IsDeserializing)
			return;

		if (paused)
		{
			CachedRigidbody.velocity = Vector3.zero;
			return;
		}

		if (state == MovementState.ReadyToJump)
			return;

		if (!justJumped)
		{
			if (OnGround || !GravityEnabled)
			{
				// On landing, horizontal velocity is cancelled unless Stopping, which sets its own
				// velocity.
				if (wasFalling && state != MovementState.Stopping)
				{
					var vel = -CachedRigidbody.velocity;
					vel.y = 0;
					CachedRigidbody.AddForce(vel, ForceMode.VelocityChange);
				}

				// AfterJump gets no steering in this method until JumpFinished, MoveTo or Stop
				// changes the state.
				if (state == MovementState.Jumping)
					state = MovementState.AfterJump;

				if (state == MovementState.Moving)
				{
					Vector3 velocityCorrection = Vector3.zero;

					// KeepMoving holds the speed along the surface in the last X direction, even
					// past the target. Reaching the target's X advances the path, and at the end
					// of the path it only sets targetReached.
					if (KeepMoving)
					{
						var vel = moveDirection * MoveSpeed * lastMoveDirection;

						if (debug)
							Debug.DrawRay(CachedTransform.position, vel, Color.red, 3);

						velocityCorrection = vel - CachedRigidbody.velocity;

						if(MovingInX)
						{
							if(Mathf.Abs(target.x - CachedTransform.position.x) < TargetDistanceTolerance)
							{
								if (!MoveToNextPoint(false, false))
									targetReached = true;
							}
						}
					}
					else if(targetReached)
					{
						targetReached = false;
						Stop();
						velocityCorrection = slidingVelocity - CachedRigidbody.velocity;
					}
					else
					{
						// The jump spot counts as reached once it is passed in the target's
						// direction; the character then halts and waits in ReadyToJump.
						if (path != null && shouldJump &&
							((target.x > jumpSpot.x && CachedTransform.position.x >= jumpSpot.x) ||
							(target.x < jumpSpot.x && CachedTransform.position.x <= jumpSpot.x)))
						{
							velocityCorrection = -CachedRigidbody.velocity;
							state = MovementState.ReadyToJump;
							shouldJump = false;
						}
						else if (!IsAtTarget())
						{
							var newTarget = target.SetY(CachedTransform.position.y);

							if (MovementType == CharacterMovementType.Direct)
							{
								var vel = newTarget - CachedTransform.position;
								vel.Normalize();
								// Tilts the flat heading onto the slope, so the velocity follows
								// the surface instead of pushing into it.
								var q = Quaternion.FromToRotation(Vector3.up, surfaceNormal);
								vel = q * vel;
								var newVel = vel * MoveSpeed;
								velocityCorrection = newVel - CachedRigidbody.velocity;
							}
							else
							{
								if (MovingInX && Mathf.Abs(target.x - CachedTransform.position.x) >= TargetDistanceTolerance)
								{
									direction = target.x > CachedTransform.position.x ? 1 : -1;
									lastMoveDirection = direction;
									var vel = moveDirection * MoveSpeed * direction;

									if (debug)
										Debug.DrawRay(CachedTransform.position, vel, Color.red, 3);

									velocityCorrection = vel - CachedRigidbody.velocity;
								}
								else
								{
									if (Mathf.Abs(target.z - CachedTransform.position.z) >= TargetDistanceTolerance)
									{
										// While a belt affects the character and a further step
										// exists, the Z leg is skipped and the next step is taken.
										if (MovingInX && IsNextPointAvailable() && IsAffectedByBelt())
										{
											if (!MoveToNextPoint(false, true))
												velocityCorrection = slidingVelocity - CachedRigidbody.velocity;
										}
										else
										{
											if (MovingInX)
											{
												// Turns to face along Z once, when the X leg ends;
												// clearing MovingInX keeps this from repeating.
												var angle = target.z > CachedTransform.position.z ? 0 : 180;
												characterRotation.RotateTo(angle, rotationType);
												MovingInX = false;
											}

											direction = target.z > CachedTransform.position.z ? 1 : -1;
											var vel = Vector3.forward * MoveSpeed * direction;
											velocityCorrection = vel - CachedRigidbody.velocity;
										}
									}
									else
									{
										if (!MoveToNextPoint(false, true))
											velocityCorrection = slidingVelocity - CachedRigidbody.velocity;
									}
								}
							}
						}
						else
						{
							// The detour point was reached, so movement resumes toward the real
							// destination.
							if(realTarget != null)
							{
								var v = realTarget.Value;
								realTarget = null;

								MoveTo(v, RotationType.Through180);
							}
							else
							{
								if (!MoveToNextPoint(false, true))
									velocityCorrection = slidingVelocity - CachedRigidbody.velocity;
							}
						}
					}

					CachedRigidbody.AddForce(velocityCorrection, ForceMode.VelocityChange);
				}
				else if (state == MovementState.Stopping)
				{
					// Decays the slide, sets the velocity to it, and adds any SetVelocity impulse
					// on top.
					UpdateSlidingVelocity();
					CachedRigidbody.AddForce(slidingVelocity - CachedRigidbody.velocity, ForceMode.VelocityChange);
					CachedRigidbody.AddForce(setVelocity, ForceMode.VelocityChange);
					setVelocity = Vector3.zero;
					state = MovementState.Stopped;
				}
				else if(state == MovementState.Stopped)
				{
					// A slide left over from Stop keeps decaying each step until it reaches zero.
					if(slidingVelocity != Vector3.zero)
					{
						UpdateSlidingVelocity();

						var vel = slidingVelocity - CachedRigidbody.velocity;

						CachedRigidbody.AddForce(vel, ForceMode.VelocityChange);
					}
				}

				wasFalling = false;
				return;
			}
		}

		if(GravityEnabled)
		{
			// A force of gravity × mass gives an acceleration equal to gravity, whatever the mass.
			CachedRigidbody.AddForce(new Vector3(0, -gravity * CachedRigidbody.mass, 0));

			if (debug)
				Debug.DrawRay(CachedTransform.position, Vector3.down, Color.blue, 3);

			if (!OnGround)
			{
				wasFalling = true;

				if (justJumped)
					justJumped = false;

				//fixes small skipping in the air (target reached at the end of a platform)
				if (!targetReached)
				{
					if (MovementType == CharacterMovementType.Direct && MovingInX)
					{
						if (Mathf.Abs(target.x - CachedTransform.position.x) < TargetDistanceTolerance &&
							Mathf.Abs(target.z - CachedTransform.position.z) < TargetDistanceTolerance)
						{
							if (!MoveToNextPoint(false, false))
								targetReached = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shortens the slide by slidingSlowdown × deltaTime and keeps its direction. For example, 2
	/// m/s with a slowdown of 3 and a step of 0.02 gives 1.94, and it is clamped to zero when the
	/// result would be negative.
	/// </summary>
	private void UpdateSlidingVelocity()
	{
		if (slidingVelocity != Vector3.zero)
		{
			var len = slidingVelocity.magnitude;
			var reduced = len - slidingSlowdown * Time.deltaTime;
			if (reduced < 0)
			{
				slidingVelocity = Vector3.zero;
			}
			else
			{
				slidingVelocity = (slidingVelocity / len) * reduced;
			}
		}
	}

	private void SetSurfaceNormal(Vector3 normal)
	{
		surfaceNormal = normal;
		// Converts radians to degrees, so an upward normal gives 0.
		surfaceAngle = 57.29578f * Mathf.Acos(Mathf.Clamp(Vector3.Dot(Vector3.up, surfaceNormal), -1f, 1f));
		// On flat ground, cross(up, forward) gives (1, 0, 0); on a slope the vector tilts within
		// the XY plane.
		moveDirection = Vector3.Cross(surfaceNormal, Vector3.forward);
		if (debug)
			Debug.DrawRay(CachedTransform.position, moveDirection, Color.green, 3.0f, false);
	}

	protected void OnColliderHit()
	{
		if (ColliderHit != null)
			ColliderHit(this, EventArgs.Empty);
	}

	private void OnCollisionEnter(Collision collision)
	{
		var isHandlingCollision = false;

		var sellerio = GetComponent<Sellerio>();
		var isLadder = sellerio != null && sellerio.CurrentState is SellerioLadder;

		// Contacts at or above stepHeight count as walls, except on a ladder. A wall marks the
		// blocked side and raises ColliderHit once. It then stops a moving character and returns
		// without registering ground.
		if (!isLadder)
		{
			for (int index = 0; index < collision.contacts.Length; ++index)
			{
				Vector3 point = collision.contacts[index].point;
				if ((double)point.y - (double)CachedTransform.position.y >= (double)stepHeight)
				{
					if (point.x > CachedTransform.position.x)
					{
						blockedRight = collision.collider.GetInstanceID();
					}
					else
					{
						blockedLeft = collision.collider.GetInstanceID();
					}

					if (!isHandlingCollision)
					{
						isHandlingCollision = true;
						OnColliderHit();
					}

					if (State != MovementState.Stopped)
					{
						if(StopOnObstacle)
						{
							Stop();
							return;
						}
					}
				}
			}
		}

		var posY = CachedTransform.position.y;
		
		var upNoY = CachedTransform.up.SetY(0);

		if (upNoY != Vector3.zero)
		{
			// This equals the horizontal length of the tilted up axis, so the threshold drops by
			// sin(tilt) × stepHeight; a 30° tilt lowers it by 0.1.
			var dot = Vector3.Dot(CachedTransform.up, CachedTransform.up.SetY(0).normalized);

			posY -= dot * stepHeight;
		}

		if(collision.contacts.Length > 0)
		{
			var c = collision.contacts[0];

			// Only the first contact decides whether this collider counts as ground.
			if (c.point.y - posY < stepHeight || isLadder)
			{
				Vector3 normal;

				var floorNormal = collision.collider.GetComponent<FloorNormal>();
				if (floorNormal != null)
				{
					if (floorNormal.DontUse)
						return;

					normal = floorNormal.Normal;
				}
				else
				{
					normal = c.normal;
				}

				if(sellerio != null)
				{
					var echo = collision.collider.GetComponent<FloorEcho>();
					sellerio.Echo = echo != null ? echo.Echo : false;
				}

				// Dictionary.Add throws on a duplicate key, so a collider must exit before it is
				// registered again.
				collidersList.Add(collision.collider.GetInstanceID(), normal);

				var notifier = collision.collider.GetComponent<ColliderNotifier>();
				if (notifier != null)
					notifier.ColliderDisabled += notifier_ColliderDisabled;

				// The first ground collider sets the surface and raises ColliderHit; later ones
				// replace the normal only if it lies within 90° of the current one.
				if (collidersList.Count == 1)
				{
					SetSurfaceNormal(normal);

					if (!isHandlingCollision)
					{
						isHandlingCollision = true;
						OnColliderHit();
					}
				}
				else if (Vector3.Dot(surfaceNormal, normal) > 0.0f)
				{
					SetSurfaceNormal(normal);
				}
			}
		}
	}

	private void notifier_ColliderDisabled(Collider collider)
	{
		HandleCollisionExit(collider);
	}

	/// <summary>
	/// Disabling a notifier's collider is handled as a collision exit. When exactly one collider
	/// remains, its normal becomes the surface normal; with none left, the previous normal stays.
	/// </summary>
	private void HandleCollisionExit(Collider collider)
	{
		var notifier = collider.GetComponent<ColliderNotifier>();
		if (notifier != null)
			notifier.ColliderDisabled -= notifier_ColliderDisabled;

		var instanceId = collider.GetInstanceID();
		if (blockedRight == instanceId)
			blockedRight = 0;
		if (blockedLeft == instanceId)
			blockedLeft = 0;

		collidersList.Remove(instanceId);

		if (collidersList.Count == 1)
		{
			foreach (Vector3 normal in collidersList.Values)
			{
				SetSurfaceNormal(normal);
				break;
			}
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		HandleCollisionExit(collision.collider);
	}
}
