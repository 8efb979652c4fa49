/*
 * Cycles the catcher through timed waypoints: it walks to one, guards there for that waypoint's
 * Time, then moves on to the next, wrapping at the end of the list. The list is chosen again on
 * each move, so an alarm raised mid-patrol takes effect from the next waypoint. If no waypoint is
 * available, the catcher stays guarding.
 */
using System;
using UnityEngine;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class Patrol : BaseTaskableCatcherState
    {
        public enum PatrolState
        {
            Guarding,
            Moving
        }

        //- Public Variables ------------------------------------------------------------------------------------------

        [DoNotSerialize]
        public PatrolState State { get { return state; } }

        //- State Variables -------------------------------------------------------------------------------------------

        int wpIdx;
        PatrolState state;
        float time;
        float waitTime;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            // Starting at -1 makes the first call to GetNextWaypoint pick index 0.
            wpIdx = -1;
            if (!MoveToNextWaypoint())
                Guard();
        }

        //- Private Funtions ------------------------------------------------------------------------------------------

        TimedWaypoint[] GetWaypoints()
        {
            if (catcher.Alarmed)
            {
                // When alarmed, the task's own alarm waypoints take priority if enabled and
                // non-empty, then the catcher's default alarm list. With both empty, or when not
                // alarmed, it falls back to a CatcherPatrolTask's waypoints, or null for any other
                // task type.
                if (catcher.CurrentTask.OverrideAlarmWaypoints && catcher.CurrentTask.AlarmWaypoints.Length > 0)
                    return catcher.CurrentTask.AlarmWaypoints;
                if (catcher.DefaultAlarmWaypoints.Length > 0)
                    return catcher.DefaultAlarmWaypoints;
            }
            var task = catcher.CurrentTask as CatcherPatrolTask;
            return task != null ? task.Waypoints : null;
        }

        TimedWaypoint GetNextWaypoint()
        {
            var wps = GetWaypoints();
            if (wps != null && wps.Length > 0)
            {
                // The index persists across list switches and is wrapped by the current list's
                // length: after index 4 of a five-entry list, a two-entry alarm list gives (4 + 1)
                // % 2 = 1.
                wpIdx = (wpIdx + 1) % wps.Length;
                return wps[wpIdx];
            }
            return null;
        }

        bool MoveToNextWaypoint()
        {
            // The timer is reset here and again in Guard, so the wait counts from the moment
            // movement stops.
            time = 0;

            TimedWaypoint wp = GetNextWaypoint();
            if (wp == null)
                return false;

            waitTime = wp.Time;
            Vector3 pos = wp.WP.position;
            MoveToTarget(pos);
            catcher.AnimGuard = false;
            catcher.AnimMoving = true;
            catcher.Running = catcher.CurrentTask.Run || catcher.Alarmed;
            state = PatrolState.Moving;
            return true;
        }

        void Guard()
        {
            state = PatrolState.Guarding;

            time = 0;
            catcher.AnimGuard = true;
            catcher.AnimMoving = false;
        }

        public override void OnUpdate()
        {
            switch (state)
            {
                case PatrolState.Guarding:
                    time += Time.deltaTime;

                    // Once the waypoint's Time has passed, the next move starts. If no waypoint is
                    // found, the state stays Guarding and tries again on the next frame that
                    // passes this check.
                    if (time >= waitTime)
                        MoveToNextWaypoint();
                    break;
                case PatrolState.Moving:
                    if (catcher.Movement.State == MovementState.Stopped)
                        Guard();
                    break;
            }
        }

        public override void OnExit()
        {
            catcher.AnimGuard = false;
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
