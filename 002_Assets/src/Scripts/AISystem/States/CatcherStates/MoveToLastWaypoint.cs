using System;
using AISystem.Conditions.Misc;

namespace AISystem.States.CatcherStates
{
    /// <summary>Walks the catcher back to its last waypoint, where it stands guard when it doesn't patrol.</summary>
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

            catcher.CurWP = wps.Length - 1;
            catcher.Running = catcher.Alarmed;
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
