/*
 * Makes the catcher search where the intruder was last seen. It runs to LastIntruderPos, then
 * stands guarding for DefaultGuardTime and finishes. The moving flag separates the two phases.
 */
using System;
using AISystem.Conditions.Misc;
using UnityEngine;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class SellerioLost : BaseCatcherState, IFinishable
    {
        [DoNotSerialize]
        public bool Finished { get { return finished; } }

        //- State Variables -------------------------------------------------------------------------------------------

        bool finished;
        bool moving;
        float time;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            finished = false;
            moving = true;
            time = 0;
            // The destination is fixed on entry and isn't updated later.
            MoveToTarget(catcher.LastIntruderPos);
            catcher.AnimMoving = true;
            catcher.Running = true;
        }

        public override void OnUpdate()
        {
            if (finished)
                return;

            if (moving)
            {
                // Arriving switches to the guard phase and drops the running speed.
                if (catcher.Movement.State == MovementState.Stopped)
                {
                    moving = false;
                    catcher.AnimGuard = true;
                    catcher.AnimMoving = false;
                    catcher.Running = false;
                }
            }
            else
            {
                // Time counts only in the guard phase.
                time += Time.deltaTime;
                if (time >= catcher.DefaultGuardTime)
                    finished = true;
            }
        }

        public override void OnExit()
        {
            catcher.AnimGuard = false;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
