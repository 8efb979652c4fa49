/*
 * Sends the catcher to the current CatcherGuardTask's waypoint, running if the task asks for it or
 * the catcher is alarmed. Once movement stops, it switches from the moving animation to the
 * guarding one, which OnExit clears.
 */
using System;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class Guard : BaseTaskableCatcherState
    {
        //- State Variables -------------------------------------------------------------------------------------------

        bool moving;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            var task = (CatcherGuardTask) catcher.CurrentTask;
            MoveToTarget(task.Waypoint.position);
            catcher.AnimMoving = true;
            catcher.Running = catcher.CurrentTask.Run || catcher.Alarmed;
            moving = true;
        }

        public override void OnUpdate()
        {
            // The moving flag makes the animation switch happen once, on the first frame the
            // movement reports Stopped.
            if (moving && catcher.Movement.State == MovementState.Stopped)
            {
                moving = false;
                catcher.AnimGuard = true;
                catcher.AnimMoving = false;
            }
        }

        public override void OnExit()
        {
            catcher.AnimGuard = false;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
