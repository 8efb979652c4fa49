/*
 * Handles a fall. If Rotate is set, the rigidbody tips 90 degrees about its x axis over half a
 * second while sliding half a unit opposite its starting facing, and it can switch to ragdoll when
 * the tip completes. A collision switches to ragdoll and reports death two seconds later. Falling
 * physics is set up again after loading.
 */
using System.Collections;
using UnityEngine;

public class SellerioFalling : SellerioState
{
	private const float RotationTime = 0.5f;

	[SerializeThis]
	private bool rotating;
	[SerializeThis]
	private float lastT;
	[SerializeThis]
	private float lastTime;
	[SerializeThis]
	private bool rotate;

	[SerializeThis]
	private bool ragdoll;
	[SerializeThis]
	private Vector3 rotateMoveDirection;

	public SellerioFalling() : this(null) { }
	public SellerioFalling(Sellerio machine) : base(machine) { }

	public bool Rotate {
		get { return rotate; }
		set { rotate = value; }
	}

	public bool Ragdoll {
		set { ragdoll = value; }
	}

	public override void OnDeserialized()
	{
		Machine.SetFalling();
	}

	public override void Start()
	{
		Machine.SetFalling();
		rotating = rotate;
		lastT = 0;
		lastTime = 0;

		rotateMoveDirection = -Machine.CachedTransform.forward;
	}

	public override void Execute()
	{
		if (!rotating) return;

		Transform tr = Machine.CachedTransform;

		float newTime = lastTime + Time.deltaTime;
		// The time is clamped to 0.5 s, so the last frame finishes exactly at the full rotation.
		if (newTime >= RotationTime) {
			newTime = RotationTime;
			rotating = false;

			if (ragdoll) {
				Machine.RagdollSwitcher.Ragdoll = true;
			}
		}

		// Squaring t eases the motion in. Each frame applies only the growth of t since the
		// previous frame, so the total comes to exactly 90 degrees and 0.5 units. Example: at 0.25
		// s, t is 0.5 and its square is 0.25, so 22.5 degrees have been applied so far.
		float newT = newTime / RotationTime;
		newT *= newT;

		float deltaT = newT - lastT;
		Quaternion rot = Quaternion.Euler(deltaT * 90, 0, 0);

		Rigidbody r = Machine.CachedRigidbody;
		r.MoveRotation(r.rotation * rot);
		r.MovePosition(r.position + deltaT * 0.5f * rotateMoveDirection);

		lastT = newT;
		lastTime = newTime;
	}

	public override void OnCollision()
	{
		// If the ragdoll is already on, nothing happens here, so repeated collisions do not start
		// more kill coroutines.
		if (Machine.RagdollSwitcher.Ragdoll) {
			return;
		}

		rotating = false;
		Machine.RagdollSwitcher.Ragdoll = true;

		Machine.StartCoroutine(DelayedKill());
	}

	IEnumerator DelayedKill()
	{
		yield return new WaitForSeconds(2f);
		EventManager.FireEvent<SellerioKilledEvent>(new SellerioKilledEvent(Machine));
	}
}
