/*
 * Walks the catcher out of its charger, running unless IsRunning is off, and finishes once
 * movement stops.
 */
using System;
using AISystem.Conditions.Misc;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class ExitCharger : BaseCatcherState, IFinishable
    {
        public bool IsRunning = true;

        [DoNotSerialize]
        public bool Finished { get { return catcher.Movement.State == MovementState.Stopped; } }

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            // If the catcher is still on a path, for example when entry was interrupted, that path
            // is reversed from where the catcher stands.
            if (catcher.Movement.State == MovementState.Moving && catcher.Movement.CurrentPath != null)
            {
                catcher.Movement.MoveCurrentPathBack();
            }
            else
            {
                // Rebuilt when EnterCharger hasn't stored a path, so the walk back always has one.
                if (catcher.ChargerPath == null)
                    catcher.ChargerPath = BuildChargerPath();
                catcher.Movement.MoveToPathBack(catcher.ChargerPath, RotationType.Through180);
            }

            catcher.AnimMoving = true;
            catcher.Running = IsRunning;
        }

        public override void OnExit()
        {
            catcher.AnimMoving = false;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
