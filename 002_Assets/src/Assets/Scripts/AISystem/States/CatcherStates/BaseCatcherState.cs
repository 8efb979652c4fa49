/*
 * Shared base for the catcher AI states. It caches the owner's CatcherAI on awake and offers a
 * move helper and the active waypoint list. It also builds the three-step walk into the charger,
 * which EnterCharger walks forward and ExitCharger walks backwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [Category("Catcher")]
    [CanCreate(false)]
    [SerializeAll]
    public class BaseCatcherState : Simple
    {
        protected CatcherAI catcher;

        public override void OnAwake()
        {
            // catcher stays null until OnAwake runs, and every derived state depends on it being
            // set.
            catcher = owner.GetComponent<CatcherAI>();
        }

        //- Private Functions -----------------------------------------------------------------------------------------

        protected bool MoveToTarget(Vector3 target)
        {
            return catcher.Movement.MoveTo(target, RotationType.Through180, true);
        }

        protected TimedWaypoint[] CurrentWaypoints
        {
            // Alarm waypoints are used only while alarmed and when there is at least one of them;
            // otherwise the normal list is used.
            get { return catcher.Alarmed && catcher.AlarmWaypoints.Length > 0 ? catcher.AlarmWaypoints : catcher.Waypoints; }
        }

        /// <summary>The walk into the charger: in front of it, beside it, into it.</summary>
        protected List<PathStepVector> BuildChargerPath()
        {
            // With the charger at (5,0,3): inside is (5,0,3.2), beside is (6,0,3.2) and front is
            // (6,0,0), so the catcher comes from z 0, sidesteps and then enters.
            Vector3 inPos = catcher.UseCharger.CachedTransform.position + new Vector3(0, 0, 0.2f);
            Vector3 besidePos = inPos + new Vector3(1, 0, 0);
            Vector3 frontPos = besidePos.SetZ(0);

            var path = new List<PathStepVector>();
            path.Add(new PathStepVector(PathStepType.Walk, catcher.CachedTransform.position, frontPos));
            path.Add(new PathStepVector(PathStepType.Walk, frontPos, besidePos));
            path.Add(new PathStepVector(PathStepType.Walk, besidePos, inPos));
            return path;
        }

        //-------------------------------------------------------------------------------------------------------------
    }
}
