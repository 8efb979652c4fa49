/*
 * Calls the catcher's UpdateTask on every update while this state is active.
 */
using System;

namespace AISystem.States.TaskableCatcherAI
{
    [Serializable]
    [CanCreate]
    public class NextTask : BaseTaskableCatcherState
    {
        //- State Functions -------------------------------------------------------------------------------------------

        public override void OnUpdate()
        {
            catcher.UpdateTask();
        }
        //-------------------------------------------------------------------------------------------------------------
    }
}
