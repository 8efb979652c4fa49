/*
 * Plays the capture sequence. On entry it stuns the character, disables actions, stops sounds and
 * queues a delayed scream. Two seconds later it either switches to ragdoll and blows the body
 * apart with particles and an impulse, or, if Explode was cleared, sets the captured animation.
 */
using UnityEngine;

public class SellerioCaptured : SellerioState
{
	private const float SellerioExplosionDelay = 2f;
	private const float SellerioExplosionForce = 2.2f;

	[SerializeThis]
	private float time;
	[SerializeThis]
	private bool finished;

	[SerializeThis]
	private bool explode = true;
	public bool Explode {
		get { return explode; }
		set { explode = value; }
	}

	public SellerioCaptured() : this(null) { }
	public SellerioCaptured(Sellerio machine) : base(machine) {}

	public override void Start()
	{
		Debug.Log("Sellerio is captured.\n");

		if (Machine.audioScreaming != null)
			Machine.audioScreaming.PlayDelayed(1.5f);

		time = 0;
		finished = false;
		
		Machine.DisableAnimations();
		Machine.AnimStunned = true;
		Machine.ActionEnabled = false;
		Machine.StopSounds();
	}

	public override void Execute()
	{
		if (finished) return;

		time += Time.deltaTime;

		// With explode off, finished is never set, so AnimCaptured is set again on every frame
		// after the delay.
		if (time >= SellerioExplosionDelay) {
			if (explode) {
				finished = true;

				Machine.RagdollSwitcher.Ragdoll = true;

				Machine.BlowParticles.Emit(60);
				foreach (Rigidbody r in Machine.RagdollSwitcher.RagdollModel.GetComponentsInChildren<Rigidbody>()) {
					// Each ragdoll body gets an impulse of strength 2.2 from half a unit above the
					// character, with a radius of 2 and no upward modifier.
					r.AddExplosionForce(SellerioExplosionForce, Machine.CachedTransform.position + new Vector3(0, 0.5f, 0), 2, 0, ForceMode.Impulse);
				}
			} else {
				Machine.AnimCaptured = true;
			}
		}
	}
}
