/*
 * Stops movement, pins the camera to a fixed point, and fires SellerioKilledEvent once after more
 * than two seconds. The killed flag prevents repeat firing, and both it and the timer are saved.
 */
using UnityEngine;

public class SellerioKilled : SellerioState
{
	private const float DeathDelay = 2f;

	[SerializeThis]
	protected float time;
	[SerializeThis]
	protected bool killed = false;

	public SellerioKilled() : this(null) { }
	public SellerioKilled(Sellerio machine) : base(machine) {}

	public override void Start()
	{
		Machine.AnimMoving = false;
		Machine.Movement.Stop();
		time = 0;
		killed = false;

		SpringCamera camera = GameManager.Instance.ActiveCamera;
		// Passes a position built from the current target's position plus the camera offset,
		// instead of the target itself.
		camera.SetTarget(camera.Target.transform.position + camera.Offset);
	}

	public override void Execute()
	{
		if (killed) return;

		time += Time.deltaTime;
		if (time > DeathDelay) {
			EventManager.FireEvent<SellerioKilledEvent>(new SellerioKilledEvent(Machine));
			killed = true;
		}
	}
}
