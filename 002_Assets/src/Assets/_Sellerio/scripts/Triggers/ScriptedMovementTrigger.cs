using UnityEngine;

namespace Assets.Scripts.Triggers
{
    /// <summary>
    /// Activates a ScriptedMovement when triggered.
    /// </summary>
    public class ScriptedMovementTrigger : Triggerable
    {
        public WoblingBonus Bonus; //!< Reference to the Bonus that should activate the movement

        public ScriptedMovement ScriptedMovement; //!< The ScriptedMovement to activate

        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            // Bonus is optional; its action runs before the movement starts.
            if(Bonus != null)
                Bonus.DoAction(); // Allow sound etc. to play.

            // The movement target is looked up on the ScriptedMovement's own object.
            if(ScriptedMovement != null)
                ScriptedMovement.Go(ScriptedMovement.GetInterfaceComponent<IScriptedMovementTarget>());

            return true;
        }
    }
}
