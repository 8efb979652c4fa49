/*
 * Chases the intruder. On entry it starts running, stops the idle sound if it is playing and plays
 * AudioHey; if the catcher is off the z = 0 line it first walks straight back to it. After that,
 * each update re-targets the intruder's last known position while the intruder is followable, and
 * keeps the moving animation in step with whether a move was issued.
 */
using System;
using UnityEngine;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class ChaseSellerio : BaseTaskableCatcherState
    {
        /// <summary>
        /// True while the catcher is still walking back to z = 0; chasing waits until that movement
        /// stops.
        /// </summary>
        bool movingToFront;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            catcher.AnimMoving = true;
            catcher.Running = true;

            if (catcher.AudioIdle != null && catcher.AudioIdle.isPlaying)
                catcher.AudioIdle.Stop();

            if (catcher.AudioHey != null)
                catcher.AudioHey.Play();

            // Example: at z = 0.3 the catcher first moves to the same x and y at z = 0, while at z
            // = 0.04 it starts chasing at once.
            if (Mathf.Abs(catcher.CachedTransform.position.z) >= 0.05f)
            {
                movingToFront = true;
                catcher.Movement.MoveTo(catcher.CachedTransform.position.SetZ(0), RotationType.Through180, true);
            }
        }

        public override void OnUpdate()
        {
            if (movingToFront)
            {
                if (catcher.Movement.State != MovementState.Stopped)
                    return;

                movingToFront = false;
            }

            // With no intruder, or one that is not followable, no new move is ordered this frame.
            if (catcher.Intruder != null && catcher.Intruder.IsFollowable)
            {
                bool move = MoveToTarget(catcher.LastIntruderPos);

                if (move)
                {
                    if (!catcher.AnimMoving)
                        catcher.AnimMoving = true;
                }
                else
                {
                    if (catcher.AnimMoving)
                        catcher.AnimMoving = false;
                }
            }
        }
        //-------------------------------------------------------------------------------------------------------------

    }
}
