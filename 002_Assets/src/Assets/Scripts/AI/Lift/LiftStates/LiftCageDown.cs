/*
 * Swings the two cage parts after the lift arrives: over Lift.CageTime seconds, Cage[0] turns
 * about Y from 90 to 0 degrees and Cage[1] from 90 to 180, and then the lift idles. Path blockers
 * stay active throughout. Unless RunOnce is set, the lift's active object is turned on and its
 * LiftControl button is enabled.
 */
using UnityEngine;
using Solvino.Extensions;

public class LiftCageDown : LiftState
{
	[SerializeThis]
	private float time;

	// Default constructor for calling from inheritor
    public LiftCageDown() : this(null) { }
    public LiftCageDown(Lift machine) : base(machine) { }
	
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
        // This is the fraction of CageTime elapsed; SmoothStep clamps it, so with CageTime 2 and
        // time 1 the angles are 45 and 135.
        var yRotation = time / Lift.CageTime;
        // Blockers are set again every frame, so they stay active for the whole cage motion.
        Machine.PathBlockers[0].gameObject.SetActive(true);
        Machine.PathBlockers[1].gameObject.SetActive(true);
        Machine.Cage[0].localEulerAngles = Machine.Cage[0].localEulerAngles.SetY(Mathf.SmoothStep(90, 0, yRotation));
        Machine.Cage[1].localEulerAngles = Machine.Cage[1].localEulerAngles.SetY(Mathf.SmoothStep(90, 180, yRotation));
		
        // The switch waits until the full CageTime has passed, which leaves the cage at its final
        // angles.
        if (yRotation >= 1)
        {
			if (!Machine.RunOnce)
			{
				Machine.ActiveObject.TurnOn(true);
				var dialog = Machine.GetComponentInChildren<LiftControl>();
                dialog.ButtonDisabled = false;
			}
			
			Machine.ChangeState(Machine.GetState<LiftIdleForFixedPeriod>());
        }
	}
}
