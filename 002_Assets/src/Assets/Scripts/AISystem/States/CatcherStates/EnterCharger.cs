/*
 * Walks the catcher into its charger along BuildChargerPath at walking speed, with the moving
 * animation on. The path is stored in ChargerPath so ExitCharger can walk it back. The state
 * finishes once movement stops.
 */
using System;
using AISystem.Conditions.Misc;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class EnterCharger : BaseCatcherState, IFinishable
    {
        [DoNotSerialize]
        public bool Finished { get { return catcher.Movement.State == MovementState.Stopped; } }

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            catcher.ChargerPath = BuildChargerPath();
            catcher.Running = false;
            catcher.AnimGuard = false;
            catcher.Movement.MoveToPath(catcher.ChargerPath, RotationType.Through180);
            catcher.AnimMoving = true;
        }

        public override void OnExit()
        {
            // Cleared even if the walk was cut short.
            catcher.AnimMoving = false;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
