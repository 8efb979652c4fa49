/*
 * Turns the object's yaw toward a target angle at RotationSpeed degrees per second, one Update at
 * a time. RotateTo sets the target and picks a turn direction, and Update steps toward the target
 * until it arrives.
 */
using UnityEngine;

public class CharacterRotation : GameBaseBehaviour
{
	private const float MaxRotateDistance = 190.0f;

	public float RotationSpeed = 450.0f;
	[SerializeThis]
	private float targetAngle;
	[SerializeThis]
	private float rotateDir;
	[SerializeThis]
	private bool rotating;

	public RotationType RotateDirection;

	public bool Rotating
	{
		get { return rotating; }
	}

	protected override void Awake()
	{
		base.Awake();

		if (this.IsBeingDeserialized())
			return;

		targetAngle = CachedTransform.eulerAngles.y;
		rotating = false;
	}

	void Update()
	{
		if (LevelSerializer.IsDeserializing)
			return;

		if (!rotating)
			return;

		var euler = CachedTransform.eulerAngles;
		var curAngle = euler.y;

		// Unwraps the current angle so that stepping reaches the target. For example, with a
		// positive turn from 350 to 10, it starts from -10 and stops when it reaches 10.
		if (rotateDir > 0)
		{
			if (curAngle > targetAngle)
				curAngle -= 360.0f;
			curAngle += RotationSpeed * Time.deltaTime;
			if (curAngle >= targetAngle)
			{
				rotating = false;
				curAngle = targetAngle;
			}
		}
		else
		{
			if (curAngle < targetAngle)
				curAngle += 360.0f;
			curAngle -= RotationSpeed * Time.deltaTime;
			if (curAngle <= targetAngle)
			{
				rotating = false;
				curAngle = targetAngle;
			}
		}

		euler.y = curAngle;

		CachedTransform.eulerAngles = euler;
	}

	/// <summary>
	/// Maps any angle into [0, 360): -90 gives 270 and 720 gives 0.
	/// </summary>
	float WrapAngle(float angle)
	{
		if (angle < 0.0f || angle >= 360.0f)
		{
			float turns = Mathf.Floor(angle / 360.0f);
			return angle - 360.0f * turns;
		}
		else
		{
			return angle;
		}
	}

	public void RotateTo(float angle, RotationType type = RotationType.ShortestPath)
	{
		angle = WrapAngle(angle);
		targetAngle = angle;

		var curAngle = CachedTransform.eulerAngles.y;

		if (Mathf.Abs(curAngle - targetAngle) < 0.1f)
		{
			rotating = false;
			return;
		}
		
		// A RotateDirection other than ShortestPath overrides the requested type.
		if (RotateDirection != RotationType.ShortestPath)
			type = RotateDirection;

		rotating = true;
        
		switch (type)
		{
			case RotationType.ShortestPath:
				// From 350 to 10, "greater" is false and the gap of 340 exceeds 180, so the XOR
				// gives +1, an increasing turn through 360.
				rotateDir = (angle > curAngle) ^ (Mathf.Abs(angle - curAngle) > 180.0f) ? 1 : -1;
				break;

			case RotationType.Clockwise:
				rotateDir = 1.0f;
				break;

			case RotationType.CounterClockwise:
				rotateDir = -1.0f;
				break;

			case RotationType.Through180:
			case RotationType.Through0:
				// Picks the direction that passes 180, or 0 for Through0, and reverses it if that
				// arc exceeds 190°. For example, going from 90 to 270 turns +1 for Through180 and
				// -1 for Through0.
				rotateDir = (curAngle < 180.0f) ? 1 : -1;
				if (type == RotationType.Through0)
					rotateDir = -rotateDir;

				var distance = (angle - curAngle) * rotateDir;
				if (distance < 0)
					distance += 360.0f;
				if (distance > MaxRotateDistance)
					rotateDir = -rotateDir;
				break;
		}
	}
}
