/*
 * Chases a visible intruder, refreshing LastIntruderLoc and firing an IntruderFoundAlarmEvent on
 * every Execute; losing the intruder hands over to a sweep around the last location.
 */
using UnityEngine;
using Solvino.Extensions;

public class SLFollowingIntruder : SLState
{
	// Default constructor for calling from inheritor
    public SLFollowingIntruder() : this(null) { }
    public SLFollowingIntruder(SearchLight machine) : base(machine) { }
	
	public override void Execute()
	{
        // Lost intruder for searchlight
		if (Machine.Intruder == null || !Machine.IsIntruderVisible())
		{
			Machine.ChangeState(Machine.GetState<SLCheckLastIntruderLoc>());
			return;
		}

		// Z is zeroed so the light tracks the intruder in the x-y plane.
		var intruderPos = Machine.Intruder.CachedTransform.position.SetZ(0);
		var pos = Machine.CachedTransform.position;
		Machine.LastIntruderLoc = intruderPos;
		EventManager.FireEvent(new IntruderFoundAlarmEvent(Machine, Machine.LastIntruderLoc));
		
        var deltaX = (intruderPos.x - pos.x);
        // Outside a band of FollowDistance, the light moves to stay that far behind the intruder
        // and FollowHeight above it; for example, with FollowDistance 3, a light at x 5 and an
        // intruder at x 10, it moves to x 7. Inside the band it only turns, to 0 for an intruder
        // on the right and 180 otherwise.
        if (deltaX > SearchLight.FollowDistance)
			Machine.Movement.MoveTo(intruderPos + new Vector3(-SearchLight.FollowDistance, SearchLight.FollowHeight, 0));
        else if (deltaX < -SearchLight.FollowDistance)
			Machine.Movement.MoveTo(intruderPos + new Vector3(SearchLight.FollowDistance, SearchLight.FollowHeight, 0));
		else
            Machine.Rotation.RotateTo(
                deltaX > 0 ? 
                0 : 
                180, 
                RotationType.ShortestPath);
	}
}
