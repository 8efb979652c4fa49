/*
 * Takes the catcher back out of the charger. If it is still moving along a path, it reverses that
 * path; otherwise it rebuilds the same three points used for entering and walks that path
 * backwards. Running is set from IsRunning, which is true by default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class ExitCharger : BaseTaskableCatcherState
    {
        public bool IsRunning = true;

        List<PathStepVector> path;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnAwake()
        {
            base.OnAwake();
            path = new List<PathStepVector>();
        }

        public override void OnEnter()
        {
            var task = (CatcherChargeTask) catcher.CurrentTask;

            // A path that is still being followed is reversed where it stands rather than
            // replaced.
            if (catcher.Movement.State == MovementState.Moving && catcher.Movement.CurrentPath != null)
            {
                catcher.Movement.MoveCurrentPathBack();
            }
            else
            {
                // Same offsets and legs as in EnterCharger, built into this state's own reusable
                // list.
                Vector3 toExitPos = task.ChargerToUse.CachedTransform.position + new Vector3(0, 0, 0.2f);
                Vector3 chargerPos = toExitPos + new Vector3(1, 0, 0);
                Vector3 chargerRot = chargerPos.SetZ(0);

                path.Clear();
                path.Add(new PathStepVector(PathStepType.Walk, catcher.CachedTransform.position, chargerRot));
                path.Add(new PathStepVector(PathStepType.Walk, chargerRot, chargerPos));
                path.Add(new PathStepVector(PathStepType.Walk, chargerPos, toExitPos));
                catcher.Movement.MoveToPathBack(path, RotationType.Through180);
            }

            catcher.AnimMoving = true;
            catcher.Running = IsRunning;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
