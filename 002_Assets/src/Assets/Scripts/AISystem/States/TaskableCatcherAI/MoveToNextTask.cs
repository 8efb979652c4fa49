/*
 * Walks the catcher along the PathToNextTask of the task it was on at entry, one MovePathStep at a
 * time: each step is started, then updated every frame until it reports done, and then the next
 * one starts. When no step remains, or the path is missing or empty, Finished turns true for
 * whatever reads IFinishable. Steps receive this state as their IMovePathControl and report opened
 * or closed doors and teleports back through it.
 */
using System;
using System.Collections.Generic;
using AISystem.Conditions.Misc;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class MoveToNextTask : BaseTaskableCatcherState, IFinishable, IMovePathControl
    {
        //- Public Properties -----------------------------------------------------------------------------------------

        [DoNotSerialize]
        public bool Finished { get { return finished; } }

        //- State Variables -------------------------------------------------------------------------------------------

        List<IDoor> openDoors = new List<IDoor>();

        int currentStep;
        bool finished;

        protected int taskGroupIdx;
        protected int taskIdx;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            catcher.Running = false;

            currentStep = 0;
            finished = false;

            // The group and task indices are copied here and used for every step lookup, so a
            // later change to the catcher's indices does not switch the path being walked.
            taskGroupIdx = catcher.TaskGroupIdx;
            taskIdx = catcher.TaskIdx;

            catcher.TaskUpdateReady = true;

            StartCurrentStep();
        }

        public override void OnExit()
        {
            base.OnExit();
            // Doors that a step opened and never reported closed are closed when the state is
            // left.
            for (int i = 0; i < openDoors.Count; i++)
                openDoors[i].Close();
        }

        public override void OnUpdate()
        {
            if (finished)
                return;

            if (UpdateCurrentStep())
                NextStep();
        }

        //- Private Funtions ------------------------------------------------------------------------------------------

        void StartCurrentStep()
        {
            MovePathStep step = GetCurrentStep();

            if (step == null)
                return;

            // Passing this lets the step call DoorOpened, DoorClosed and Teleported.
            step.StartStep(catcher, this);
        }

        void NextStep()
        {
            currentStep++;
            StartCurrentStep();
        }

        bool UpdateCurrentStep()
        {
            MovePathStep step = GetCurrentStep();

            if (step == null)
                return false;

            return step.UpdateStep(catcher, this);
        }

        MovePathStep GetCurrentStep()
        {
            MovePath path = catcher.TasksGroups[taskGroupIdx].Tasks[taskIdx].PathToNextTask;

            // Running past the last step also ends up here: with three steps, currentStep 3 sets
            // finished and returns null, so OnUpdate stops at once.
            if (path == null || path.Steps == null || path.Steps.Length == 0 || currentStep >= path.Steps.Length)
            {
                finished = true;
                return null;
            }

            return path.Steps[currentStep];
        }

        //- Delegates -------------------------------------------------------------------------------------------------

        public void DoorOpened(IDoor door)
        {
            openDoors.Add(door);
        }

        public void DoorClosed(IDoor door)
        {
            openDoors.Remove(door);
        }

        public void Teleported()
        {
            // A teleport makes the catcher update its task immediately.
            catcher.UpdateTask();
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
