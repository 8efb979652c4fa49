/*
 * Makes the catcher run after the intruder. On enter it stops the idle sound and plays the shout.
 * If the catcher is off the z = 0 plane, it first walks straight to it. After that, each update
 * sends it to LastIntruderPos while the intruder is followable. The state finishes once the
 * intruder is followable and within TazeDistance.
 */
using System;
using AISystem.Conditions.Misc;
using UnityEngine;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class ChaseSellerio : BaseCatcherState, IFinishable
    {
        public float TazeDistance = 1.2f;

        [DoNotSerialize]
        public bool Finished
        {
            get
            {
                // Compares squared distances to skip a square root: 1.2 becomes 1.44.
                return catcher.Intruder != null && catcher.Intruder.IsFollowable &&
                    (catcher.Intruder.CachedTransform.position - catcher.CachedTransform.position).sqrMagnitude <= TazeDistance * TazeDistance;
            }
        }

        bool movingToFront;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            catcher.AnimGuard = false;
            catcher.AnimMoving = true;
            catcher.Running = true;

            if (catcher.AudioIdle != null && catcher.AudioIdle.isPlaying)
                catcher.AudioIdle.Stop();

            if (catcher.AudioHey != null)
                catcher.AudioHey.Play();

            // A 0.05 tolerance: at z 0.3 the catcher first walks to z 0, and at z 0.02 the chase
            // starts at once.
            movingToFront = Mathf.Abs(catcher.CachedTransform.position.z) >= 0.05f;
            if (movingToFront)
                catcher.Movement.MoveTo(catcher.CachedTransform.position.SetZ(0), RotationType.Through180, true);
        }

        public override void OnUpdate()
        {
            if (movingToFront)
            {
                // Chasing waits until that walk to the front has stopped.
                if (catcher.Movement.State != MovementState.Stopped)
                    return;

                movingToFront = false;
            }

            if (catcher.Intruder != null && catcher.Intruder.IsFollowable)
            {
                bool move = MoveToTarget(catcher.LastIntruderPos);
                // AnimMoving follows whether MoveTo accepted the target, and it is written only
                // when the value changes.
                if (catcher.AnimMoving != move)
                    catcher.AnimMoving = move;
            }
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
