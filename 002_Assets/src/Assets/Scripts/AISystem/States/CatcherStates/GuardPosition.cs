/*
 * Stops the catcher and plays the guard animation. The state adds up frame time and finishes once
 * DefaultGuardTime has passed.
 */
using System;
using AISystem.Conditions.Misc;
using UnityEngine;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class GuardPosition : BaseCatcherState, IFinishable
    {
        [DoNotSerialize]
        public bool Finished { get { return time >= catcher.DefaultGuardTime; } }

        float time;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            time = 0;
            // Stopping here ends any move left over from the previous state.
            catcher.Movement.Stop();
            catcher.Running = false;
            catcher.AnimMoving = false;
            catcher.AnimGuard = true;
        }

        public override void OnUpdate()
        {
            time += Time.deltaTime;
        }

        public override void OnExit()
        {
            // Cleared on exit so the next state starts without the guard pose.
            catcher.AnimGuard = false;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
