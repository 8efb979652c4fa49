/*
 * Lets the crane carry a ragdoll character by its head rigidbody. Picking switches the ragdoll on,
 * makes its joints unbreakable and plays the head particles; dropping makes the joints breakable
 * again. After the first pick the catcher can no longer be picked.
 */
using UnityEngine;

/// <summary>
/// Object with ragdoll and "sparkling head" particles (explicitly)
/// </summary>
public class PickableCatcher : PickableObject {
	[SerializeField] private Rigidbody head;
	[SerializeField] private CharacterJoint[] joints;
	private RagdollSwitcher ragdoll;
	private ParticleSystem sparkles;
	/// <summary>
	/// Cleared in Picked and never set again here; serialized so the rule survives save and load.
	/// </summary>
	[SerializeThis] private bool canBePicked = true;

	public override bool CanBePicked {
		get {
			return canBePicked;
		}
	}

	protected override void Awake() {
		base.Awake();

		ragdoll = GetComponent<RagdollSwitcher>();
		sparkles = head.GetComponentInChildren<ParticleSystem>();
	}

	public override Rigidbody PickableRigidbody {
		get {
			return head;
		}
	}

	public override void Picked(MagneticCrane crane) {
		base.Picked(crane);

		canBePicked = false;

		if (ragdoll == null) {
			return;
		}

		ragdoll.Ragdoll = true;
		for (int i = 0; i < joints.Length; i++) {
			joints[i].breakForce = float.PositiveInfinity;
			joints[i].breakTorque = float.PositiveInfinity;
		}

		if (sparkles != null) {
			sparkles.Play();
		}
	}

	public override void Dropped(MagneticCrane crane) {
		base.Dropped(crane);

		for (int i = 0; i < joints.Length; i++) {
			// A break force and torque of 1 let the joints snap on almost any impact after
			// release.
			joints[i].breakForce = 1;
			joints[i].breakTorque = 1;
		}
	}

} // public class PickableCatcher
