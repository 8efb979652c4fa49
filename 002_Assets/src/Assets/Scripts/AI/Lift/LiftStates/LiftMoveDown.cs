/*
 * Lowers the lift toward Target, which LiftChangeState sets before switching here. Speed starts at
 * 0.5, grows by 0.5 per second, and is capped by both MaxSpeed and 0.5 plus half the remaining
 * distance, so the lift slows as it nears the target. Once its y reaches Target.y, it snaps to
 * that height and the cage opens via LiftCageDown.
 */
using UnityEngine;
using Solvino.Extensions;

public class LiftMoveDown : LiftState
{
	[SerializeThis]
    protected Vector3 target;

    private Vector3 start;
	
	// Default constructor for calling from inheritor
    public LiftMoveDown() : this(null) { }
    public LiftMoveDown(Lift machine) : base(machine) { }

	
	public Vector3 Target
	{
	    get { return target; }
	    set { target = value; }
	}

	
	public override void Start()
	{
		start = Machine.CachedTransform.position;
		Machine.AudioLiftMovemet.Play();
		Machine.Speed = 0.5f;
		
		Machine.PathBlockers[0].gameObject.SetActive(true);
		Machine.PathBlockers[1].gameObject.SetActive(true);
		
		base.Start();
	}
	
	public override void Execute()
	{
		bool arrived = false;

		Machine.Speed += Time.deltaTime * 0.5f;
		// For example, 3 units away the distance cap is 2.0; with MaxSpeed 1.5 the limit is 1.5,
		// and it drops toward 0.5 near the target.
		var speedLimit = Mathf.Min(Machine.MaxSpeed, 0.5f + ((Target - Machine.CachedTransform.position).magnitude * 0.5f));
		Machine.Speed = Mathf.Min(Machine.Speed, speedLimit);
		// Movement is scaled and subtracted here, while LiftMoveUp adds the same vector.
		var newPos = Machine.CachedTransform.position - Machine.Movement * Machine.Speed * Time.deltaTime;
		
		// Only y is clamped on arrival; the other axes keep the values from the last step.
		if (newPos.y <= Target.y)
		{			
			newPos.y = Target.y;
			arrived = true;
		}
		
		Machine.CachedTransform.position = newPos;
		// Each wheel turns about its x axis by 40 × Speed × deltaTime, negative when going down.
		Machine.Wheels[0].Rotate(-Time.deltaTime * 20 * Machine.Speed * 2, 0, 0);
		Machine.Wheels[1].Rotate(-Time.deltaTime * 20 * Machine.Speed * 2, 0, 0);
		Machine.Wheels[2].Rotate(-Time.deltaTime * 20 * Machine.Speed * 2, 0, 0);
		
		Machine.PathBlockers[0].gameObject.SetActive(true);
		Machine.PathBlockers[1].gameObject.SetActive(true);
		
		if (arrived)
		{			
			Machine.ChangeState(Machine.GetState<LiftCageDown>());	
		}
	}
}
