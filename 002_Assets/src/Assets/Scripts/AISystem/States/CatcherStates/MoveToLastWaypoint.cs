/*
 * Sends the catcher to the last point of the active waypoint list, running while alarmed. The
 * state finishes once movement stops, or at once when the list is empty.
 */
using System;
using AISystem.Conditions.Misc;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class MoveToLastWaypoint : BaseCatcherState, IFinishable
    {
        [DoNotSerialize]
        public bool Finished { get { return finished; } }

        bool finished;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            TimedWaypoint[] wps = CurrentWaypoints;
            finished = wps.Length == 0;
            if (finished)
                return;

            // Pointing at the last index makes Patrol's next increment wrap to the first point.
            // For example, with 4 points, (3 + 1) % 4 = 0.
            catcher.CurWP = wps.Length - 1;
            catcher.Running = catcher.Alarmed;
            // The animation is on only if MoveTo accepted the move.
            catcher.AnimMoving = MoveToTarget(wps[catcher.CurWP].WP.position);
        }

        public override void OnUpdate()
        {
            if (!finished && catcher.Movement.State == MovementState.Stopped)
            {
                finished = true;
                catcher.AnimMoving = false;
            }
        }

        public override void OnExit()
        {
            catcher.AnimMoving = false;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
