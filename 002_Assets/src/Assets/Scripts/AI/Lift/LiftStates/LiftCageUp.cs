/*
 * Reverses the cage swing before the lift travels: Cage[0] goes from 0 to 90 degrees and Cage[1]
 * from 180 to 90 over Lift.CageTime, with path blockers kept active. When the swing ends,
 * LiftChangeState picks the next stop.
 */
using UnityEngine;
using Solvino.Extensions;

public class LiftCageUp : LiftState
{
	[SerializeThis]
	private float time;

	// Default constructor for calling from inheritor
    public LiftCageUp() : this(null) { }
    public LiftCageUp(Lift machine) : base(machine) { }
	
	public override void Start()
	{
		Machine.AudioLiftMovemet.Stop();
		Machine.AudioCageMovement.Play();
		Machine.PathBlockers[0].gameObject.SetActive(true);
		Machine.PathBlockers[1].gameObject.SetActive(true);
		
		time = 0;
	}
	
	public override void Execute()
	{		
		time += Time.deltaTime;
        // Halfway through CageTime, SmoothStep puts the two parts at 45 and 135 degrees.
        var yRotation = time / Lift.CageTime;
		Machine.PathBlockers[0].gameObject.SetActive(true);
		Machine.PathBlockers[1].gameObject.SetActive(true);
		Machine.Cage[0].localEulerAngles = Machine.Cage[0].localEulerAngles.SetY(
            Mathf.SmoothStep(0, 90, yRotation));
        Machine.Cage[1].localEulerAngles = Machine.Cage[1].localEulerAngles.SetY(
            Mathf.SmoothStep(180, 90, yRotation));
        
        if (yRotation >= 1)
        {			
			Machine.ChangeState(Machine.GetState<LiftChangeState>());
        }
	}
}
