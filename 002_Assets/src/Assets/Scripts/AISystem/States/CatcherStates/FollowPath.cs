/*
 * Leads the catcher through PathToCharger or PathFromCharger, one MovePathStep at a time. Each
 * step is started once and then updated every frame until it reports that it is done, and the next
 * step starts in the same frame. The state passes itself to the steps as their path control, so
 * they can report doors they open or close. Doors still open are closed on exit.
 */
using System;
using System.Collections.Generic;
using AISystem.Conditions.Misc;

namespace AISystem.States.CatcherStates
{
    [Serializable]
    [CanCreate]
    public class FollowPath : BaseCatcherState, IFinishable, IMovePathControl
    {
        public bool ToCharger = true;

        [DoNotSerialize]
        public bool Finished { get { return finished; } }

        //- State Variables -------------------------------------------------------------------------------------------

        List<IDoor> openDoors = new List<IDoor>();

        int currentStep;
        bool finished;

        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnEnter()
        {
            catcher.Running = false;
            // Resetting the index lets each entry start from the first step.
            currentStep = 0;
            finished = false;
            StartCurrentStep();
        }

        public override void OnUpdate()
        {
            if (finished)
                return;

            MovePathStep step = GetCurrentStep();
            // UpdateStep returning true means the step is done. Running past the last step makes
            // GetCurrentStep set finished.
            if (step != null && step.UpdateStep(catcher, this))
            {
                currentStep++;
                StartCurrentStep();
            }
        }

        public override void OnExit()
        {
            // Closes every door still recorded as open, so leaving mid-path leaves none open
            // behind the catcher.
            for (int i = 0; i < openDoors.Count; i++)
                openDoors[i].Close();
            openDoors.Clear();
            catcher.AnimMoving = false;
        }

        //- Private Funtions ------------------------------------------------------------------------------------------

        void StartCurrentStep()
        {
            MovePathStep step = GetCurrentStep();
            if (step != null)
                step.StartStep(catcher, this);
        }

        MovePathStep GetCurrentStep()
        {
            MovePathStep[] steps = ToCharger ? catcher.PathToCharger : catcher.PathFromCharger;
            // Ends the state for a null array or when the index passes the end. For example, with
            // 3 steps, currentStep 3 finishes. An empty path therefore finishes already in
            // OnEnter.
            if (steps == null || currentStep >= steps.Length)
            {
                finished = true;
                return null;
            }
            return steps[currentStep];
        }

        //- Delegates -------------------------------------------------------------------------------------------------

        public void DoorOpened(IDoor door)
        {
            openDoors.Add(door);
        }

        public void DoorClosed(IDoor door)
        {
            // Removing a door that isn't in the list changes nothing.
            openDoors.Remove(door);
        }

        public void Teleported()
        {
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
