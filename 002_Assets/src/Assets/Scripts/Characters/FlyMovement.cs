/*
 * Moves a flying character toward a target point each frame using velocity easing. Vertical motion
 * always chases the target height plus a square-wave bob and HeightOffset, while horizontal motion
 * applies only in the Moving state. MoveTo sets the target and state and, when there is no watch
 * target, turns the character toward the point through CharacterRotation. Update adds the velocity
 * to the transform and switches back to Idle once close enough. Speeds are capped by MoveSpeed,
 * and each frame's velocity change is limited by Acceleration or VerticalAcceleration.
 */
using UnityEngine;
using Assets.Scripts.Geometry;

public class FlyMovement : GameBaseBehaviour
{
	/// <summary>
	/// Horizontal (XZ) arrival distance. The vertical check widens it by FloatAmplitude and the
	/// absolute HeightOffset, because the hover height keeps moving by those amounts.
	/// </summary>
	private const float TargetDistanceTolerance = 0.05f;

	[SerializeThis]
	protected float moveSpeed;

	public float FloatAmplitude = 0.15f;
	public float FloatPeriod = 4f;

	public float Acceleration = 5f;
	public float VerticalAcceleration = 2f;

	private CharacterRotation characterRotation;

	[SerializeThis]
	private Vector3 target = new Vector3();

	[SerializeThis]
	private Vector3 velocity = new Vector3();

	[SerializeThis]
	private FlyMovementState state;

	[SerializeThis]
	private float floatTime;

	[SerializeThis]
	private float floatLast;

	private Transform _rotor;

	[SerializeThis]
	private bool paused;

	[SerializeThis]
	private float heightOffset;

	[SerializeThis]
	private float currentHeightOffset;

	#region Properties

	public float MoveSpeed
	{
		get { return moveSpeed; }
		set { moveSpeed = value; }
	}

	public Vector3 Target
	{
		get { return target; }
	}

	public FlyMovementState State
	{
		get { return state; }
	}

	public bool Paused
	{
		get { return paused; }
		set
		{
			// While paused, Update returns early, so movement, the float timer and the rotor all
			// freeze.
			if(paused != value) {
				paused = value;
			}
		}
	}

	public float HeightOffset
	{
		get { return heightOffset; }
		set { heightOffset = value; }
	}

	[SerializeField]
	protected Transform watchTarget;
	public Transform WatchTarget
	{
		get
		{
			return watchTarget;
		}
		set
		{
			watchTarget = value;
		}

	}
	#endregion

	#region Events
	protected override void Awake()
	{
		base.Awake ();
		_rotor = FindChildRecursive ("Rotor001");
		characterRotation = GetComponent<CharacterRotation>();
		// The rotor and rotation lookups run even for a restored instance, because they are not
		// saved; only the target reset below is skipped, so a saved target survives loading.
		if (this.IsBeingDeserialized ()) {
			return;
		}
		// A fresh instance targets its own position and therefore hovers in place.
		target = CachedTransform.position;
	}
	#endregion
	#region Methods

	public void MoveTo(Vector3 point)
	{
		target = point;
		state = FlyMovementState.Moving;
		if (watchTarget == null) 
		{
			// Faces 0 degrees when the target is at or right of the current x, otherwise 180; for
			// example, moving from x 5 to x 3 gives 180.
			var rotateTo = target.x >= CachedTransform.position.x ? 0 : 180;
			characterRotation.RotateTo (rotateTo, RotationType.ShortestPath);
		}
	}

	public void Stop()
	{
		// Only the state changes here; the next Update zeroes horizontal velocity while vertical
		// easing carries on.
		if(state == FlyMovementState.Idle)
			return;

		state = FlyMovementState.Idle;
	}

    private void Update()
    {
		if (LevelSerializer.IsDeserializing) {
			return;
		}

        if(paused)
            return;

        if(_rotor != null)
        {
            // The pivot is a fixed point in rotor-local space, converted to world space each frame
            // so it moves with the rotor; the rotor spins 120 degrees per second.
            var workPoint = _rotor.TransformPoint(new Vector3(0.528846f, -0.4288262f, 1.301862f));
            _rotor.RotateAround(workPoint, _rotor.transform.forward, 120 * Time.deltaTime);
        }

		float floatOffset = 0;

		if (FloatAmplitude > 0 && FloatPeriod > 0) {
			floatTime += Time.deltaTime;
			// Wraps floatTime into [0, FloatPeriod), even after a long frame.
			while (floatTime >= FloatPeriod) {
				floatTime -= FloatPeriod;
			}

			// Square wave: the first half of each period gives +FloatAmplitude and the second half
			// gives -FloatAmplitude. With period 4 and time 2.5 the offset is -0.15. Vertical
			// easing smooths the jump between the two heights.
			floatOffset = (floatTime >= FloatPeriod * 0.5f) ? -FloatAmplitude : FloatAmplitude;
		}

		var trueTarget = target + new Vector3(0, floatOffset + heightOffset, 0);

		var toTarget = trueTarget - CachedTransform.position;


		var newVelocity = Vector3.zero;

		float verticalAccelerationAtFrame = VerticalAcceleration * Time.deltaTime;
		float distanceFromTargetAbs = Mathf.Abs(toTarget.y);
		float distanceFromTargetSign = Mathf.Sign(toTarget.y);
		// v = sqrt(2·d·a) is the speed from which braking at Acceleration stops exactly at the
		// target; d 0.1 and a 5 give 1.
		float verticalVelocity = Mathf.Sqrt(2 * distanceFromTargetAbs * Acceleration);

		if (verticalVelocity > MoveSpeed) {
			verticalVelocity = MoveSpeed;
		}

		float targetVerticalVelocity = distanceFromTargetSign * verticalVelocity;
		float verticalDiff = targetVerticalVelocity - velocity.y;
		float verticalDiffAbs = Mathf.Abs(verticalDiff);

		if (verticalDiffAbs > verticalAccelerationAtFrame) {
			// Scales the change down to the per-frame limit while keeping its sign. newVelocity
			// therefore holds a velocity delta, not a velocity.
			verticalDiff = verticalDiff * verticalAccelerationAtFrame / verticalDiffAbs;
		}

		newVelocity.y = verticalDiff;

        if(State == FlyMovementState.Moving)
        {
			float accelerationAtFrame = Acceleration * Time.deltaTime;
	        var toTargetVector2 = toTarget.Vec2XZ ();
			float toTargetMagnitude = toTargetVector2.magnitude;

			if (toTargetMagnitude > 0) {
				// Vec2XZ maps world z to the vector's y, which is why diff.y is written back to z
				// below.
				var toTargetDir = toTarget.Vec2XZ () / toTargetMagnitude;

				// The desired speed uses 90% of Acceleration while the per-frame clamp allows the
				// full Acceleration, so braking stays within what the clamp can deliver.
				float velocityValue = Mathf.Sqrt(2 * toTargetMagnitude * (Acceleration * 0.9f));

				if (velocityValue > MoveSpeed) {
					velocityValue = MoveSpeed;
				}

				var newVelocityV2 = toTargetDir * velocityValue;
				var diff = newVelocityV2 - velocity.Vec2XZ();
				float diffMagnitude = diff.magnitude;


				if (diffMagnitude > accelerationAtFrame) {
					diff = diff * accelerationAtFrame / diffMagnitude;
				}

				newVelocity.x = diff.x;
				newVelocity.z = diff.y;
            }

			float distanceTolerance = TargetDistanceTolerance + FloatAmplitude + Mathf.Abs (HeightOffset);
	        // Arrival needs both checks: horizontal within 0.05, and vertical distance to the
	        // bobbing target within the widened tolerance.
	        if (toTargetMagnitude <= TargetDistanceTolerance  && distanceFromTargetAbs < distanceTolerance) {
                state = FlyMovementState.Idle;

			}
        }

        if (state == FlyMovementState.Idle)
        {
            // When Idle, horizontal velocity is dropped at once with no slowing down, but vertical
            // easing keeps running so the bob continues.
            velocity.x = velocity.z = 0;
            velocity.y += newVelocity.y;
        }
        else
        {
            velocity += newVelocity;
        }


		CachedTransform.position += velocity * Time.deltaTime;

        if (watchTarget != null)
        {
            var vect = watchTarget.position.Vec2XZ() - CachedTransform.position.Vec2XZ();
            // z is negated, so a watch target on +x gives 0 and one on -x gives 180, the same
            // angles MoveTo uses.
            var angle = Mathf.Atan2(-vect.y, vect.x) * Mathf.Rad2Deg;
            characterRotation.RotateTo(angle, RotationType.ShortestPath);
        }
    }
    #endregion
}
