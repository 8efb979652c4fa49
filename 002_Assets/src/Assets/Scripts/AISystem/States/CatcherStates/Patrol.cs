/*
 * Walks the catcher around its waypoints. In Moving it waits until movement stops, then guards for
 * that waypoint's Time, then heads to the next one. After the wait at the last waypoint, while not
 * alarmed, a round is counted. The state finishes when a charge is due or patrolling has stopped.
 * Without waypoints the catcher just guards for DefaultGuardTime.
 */
using System;
using AISystem.Conditions.Misc;
using UnityEngine;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class Patrol : BaseCatcherState, IFinishable
    {
        public enum PatrolState
        {
            Guarding,
            Moving
        }

        //- Public Properties -----------------------------------------------------------------------------------------

        [DoNotSerialize]
        public bool Finished { get { return finished; } }

        //- State Variables -------------------------------------------------------------------------------------------

        PatrolState state;
        float time;
        float waitTime;
        bool finished;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            finished = false;
            // An empty waypoint list means the catcher guards in place.
            if (!MoveToNextWaypoint())
                Guard(catcher.DefaultGuardTime);
        }

        public override void OnUpdate()
        {
            if (finished)
                return;

            switch (state)
            {
                case PatrolState.Guarding:
                    time += Time.deltaTime;
                    if (time >= waitTime)
                    {
                        // Rounds are checked only after the wait at a waypoint, so the pause at
                        // the last point comes before finishing.
                        if (RoundEnded())
                            finished = true;
                        else if (!MoveToNextWaypoint())
                            time = 0;
                    }
                    break;
                case PatrolState.Moving:
                    if (catcher.Movement.State == MovementState.Stopped)
                        Guard(waitTime);
                    break;
            }
        }

        public override void OnExit()
        {
            catcher.AnimGuard = false;
            catcher.AnimMoving = false;
        }

        //- Private Funtions ------------------------------------------------------------------------------------------

        bool MoveToNextWaypoint()
        {
            TimedWaypoint[] wps = CurrentWaypoints;
            if (wps.Length == 0)
                return false;

            time = 0;
            // Wraps around: with 3 points, CurWP 2 becomes 0.
            catcher.CurWP = (catcher.CurWP + 1) % wps.Length;
            waitTime = wps[catcher.CurWP].Time;
            MoveToTarget(wps[catcher.CurWP].WP.position);
            catcher.AnimGuard = false;
            catcher.AnimMoving = true;
            catcher.Running = catcher.Alarmed;
            state = PatrolState.Moving;
            return true;
        }

        void Guard(float guardTime)
        {
            state = PatrolState.Guarding;
            time = 0;
            waitTime = guardTime;
            catcher.AnimGuard = true;
            catcher.AnimMoving = false;
        }

        bool RoundEnded()
        {
            // While alarmed, or anywhere but the last waypoint, a round never ends.
            if (catcher.Alarmed || catcher.CurWP != CurrentWaypoints.Length - 1)
                return false;

            catcher.PatrolCounter++;
            // Clearing Patrol makes the check below end the state after the first full round.
            if (catcher.PatrolOnce)
                catcher.Patrol = false;

            // With PatrolsBetweenCharges 2, the second completed round makes the counter 2 and a
            // charge due. A value of 0 turns this off. Charge.OnEnter resets the counter.
            bool chargeDue = catcher.UseCharger != null && catcher.PatrolsBetweenCharges > 0 &&
                catcher.PatrolCounter >= catcher.PatrolsBetweenCharges;
            return chargeDue || !catcher.Patrol || !catcher.CanPatrol;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
