/*
 * Shared base for the catcher's states: OnAwake caches the owner's TaskableCatcher, which every
 * subclass reaches through catcher, so subclasses that override OnAwake call the base first, as
 * EnterCharger and ExitCharger do.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [Category("TaskableCatcher")]
    [CanCreate(false)]
    [SerializeAll]
    public class BaseTaskableCatcherState : Simple
    {
        protected TaskableCatcher catcher;

        protected List<PathStepVector> en = new List<PathStepVector>();

        public override void OnAwake()
        {
            catcher = owner.GetComponent<TaskableCatcher>();
        }

        //- Private Functions -----------------------------------------------------------------------------------------

        protected bool MoveToTarget(Vector3 target)
        {
            // Returns the movement's result unchanged; ChaseSellerio uses it to decide whether the
            // moving animation stays on.
            return catcher.Movement.MoveTo(target, RotationType.Through180, true);
        }

        //-------------------------------------------------------------------------------------------------------------
    }
}
