/*
 * A killed variant that flings the character. On entry it adds a force upward and toward negative
 * z, sets falling, turns to 180 degrees and deactivates the main collider's object. Each frame it
 * keeps pushing while z is above -3. The death event timing comes from SellerioKilled, and falling
 * is set again after loading.
 */
using UnityEngine;
using Assets.Scripts.Triggers;

public class SellerioKilledByDriller : SellerioKilled
{
	public SellerioKilledByDriller() : this(null) { }
	public SellerioKilledByDriller(Sellerio machine) : base(machine) {}
	
	public override void OnDeserialized()
	{
		Machine.SetFalling();
	}
	
	public override void Start()
	{
		base.Start();
		Machine.CachedRigidbody.AddForce(new Vector3(0, 20, -20), ForceMode.Force);
		Machine.SetFalling();
		Machine.Rotation.RotateTo(180, RotationType.ShortestPath);

        Machine.mainCollider.gameObject.SetActive(false);
	}
	
	public override void Execute()
	{
		base.Execute();
		if (Machine.CachedTransform.position.z > -3) {
			// The stronger push stops once the character is past z = -3.
			Machine.CachedRigidbody.AddForce(new Vector3(0, 40, -20), ForceMode.Force);
		}
	}
}
