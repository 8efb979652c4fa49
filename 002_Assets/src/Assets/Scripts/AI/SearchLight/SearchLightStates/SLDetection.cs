/*
 * Gives the searchlight a two-second warning before it reacts. Start records the cone's original
 * colour and halts movement, and Execute blinks the cone toward DetectionColor. Afterwards it
 * restores the colour. If the intruder is still followable and visible, it records the intruder's
 * position, fires an IntruderFoundAlarmEvent, plays the alert, marks every shader as alerted, and
 * then either chases or resumes patrol.
 */
using UnityEngine;
using Solvino.Extensions;

public class SLDetection : SLState
{
    private const float DetectionTime = 2;

    [SerializeThis]
    private Color origColor;
	[SerializeThis]
	private float time;
	
	// Default constructor for calling from inheritor
    public SLDetection() : this(null) { }
    public SLDetection(SearchLight machine) : base(machine) { }
	
	public override void Start()
	{
		time = 0;
		
		origColor = Machine.LightConeMaterial.GetColor("_LightColor");
		Machine.Movement.Stop();
	}
	
	public override void Execute()
	{  
        time += Time.deltaTime;
        if (time < DetectionTime)
        {
            // Folding the fractional part at 0.5 gives a triangle wave: times 0.25 and 0.75 both
            // yield 0.25 and time 1.5 yields 0.5, so the colour reaches at most halfway to
            // DetectionColor once per second.
            var alpha = time - Mathf.Floor(time);
            if (alpha > 0.5f)
            {
                alpha = 1 - alpha;
            }
            
            Machine.LightConeMaterial.SetColor(
                "_LightColor", 
                Color.Lerp(origColor, Machine.DetectionColor, alpha));

            return;
        }
        
        // The colour is restored before any branch, so every exit leaves the original colour.
        Machine.LightConeMaterial.SetColor("_LightColor", origColor);
        
        if (Machine.Intruder == null)
        {
            Machine.ChangeState(Machine.GetState<SLMoveToNextWP>());
            return;
        }
        
        // The intruder is used as a Sellerio here for its IsFollowable flag.
        var intruder = (Machine.Intruder as Sellerio);
        
        // Lost intruder for searchlight
        if (!intruder.IsFollowable || !Machine.IsIntruderVisible())
        {
            // Losing the intruder during the warning sends the light back to patrol without
            // raising an alarm.
            Machine.ChangeState(Machine.GetState<SLMoveToNextWP>());
        }

        // Searchlight has seen the intruder -> Set searchlight alert
        else
        {
            // Alarm
            Machine.LastIntruderLoc = Machine.Intruder.CachedTransform.position;
		    EventManager.FireEvent(new IntruderFoundAlarmEvent(Machine, Machine.LastIntruderLoc));
            
            if (Debug.isDebugBuild)
            {
                Debug.Log("SearchLight -> Intruder detected.");
            }

            if (Machine.AudioAlert != null)
            {
                Machine.AudioAlert.PlayScheduled(0);
            }

            for (int i = 0; i < Machine.Shaders.Length; i++)
            {
                Machine.Shaders[i].IsAlerted = true;
            }

            if (Machine.ChaseSellerio)
            {
                // Without ChaseSellerio, the alarm is still raised but the light returns to its
                // waypoints.
                Machine.ChangeState(Machine.GetState<SLFollowingIntruder>());
            }
            else
            {
                Machine.ChangeState(Machine.GetState<SLMoveToNextWP>());
            }
        }

	}
	
	public override void Stop()
	{
		// Stop restores the colour too, so an interrupted blink does not leave the cone tinted.
		Machine.LightConeMaterial.SetColor("_LightColor", origColor);
	}
}
