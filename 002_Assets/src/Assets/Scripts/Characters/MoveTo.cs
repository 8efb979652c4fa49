/*
 * Path step that either teleports the follower onto this object's position and notifies the
 * control, or walks it there with the movement animation on, finishing when Movement reports
 * Stopped.
 */
using UnityEngine;

public class MoveTo : MovePathStep
{
    [SerializeField]
    private bool moveAtOnce;

	public override void StartStep(ICanFollowPath obj, IMovePathControl control)
	{
        if(moveAtOnce)
        {
            obj.CachedTransform.position = this.CachedTransform.position;
            control.Teleported();
        }
        else
	    {
            obj.Movement.MoveTo(this.CachedTransform.position, RotationType.Through180, true);
            obj.AnimMoving = true;
        }
	}

	public override bool UpdateStep(ICanFollowPath obj, IMovePathControl control)
	{
		if(moveAtOnce)
		{
			// A teleport has already completed in StartStep, so the step is done at once.
			return true;
		}

		if(obj.Movement.State == MovementState.Stopped)
		{
            // Turns off the movement animation on arrival, before the step reports completion.
            obj.AnimMoving = false;
            return true;
        }

		return false;
	}
}
