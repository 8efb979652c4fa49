/*
 * Runs a scripted meeting with another character, chosen by the trigger state. State 0 pauses
 * enemies, freezes the player and walks the character in through a door. State 1 walks it out
 * again and gives back control. State 2 sends a catcher on patrol and shows it on camera for a
 * time.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Game.Ep1L07
{
    public class Ep1L07SpecialHandler : Triggerable
    {
        public ScriptedMovement[] ScriptedMovements;
        public GameObject OldSellerio;
        public Game.Dialogues.DialogueDirector DialogueDirector;
        public EnemyDoor Door;

        public CatcherAI Catcher;

        /// <summary>
        /// Unlisted trigger states do nothing, and the method always returns true.
        /// </summary>
        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            switch(triggerState)
            {
                case 0:
                    StartCoroutine(StartDialogueSequence());
                    break;
                case 1:
                    StartCoroutine(EndDialogueSequence());
                    break;
                case 2:
                    StartCoroutine(StartCatcher());
                    break;
            }

            return true;
        }

        /// <summary>
        /// The door is closed 2 seconds after the character starts on path 1, and control and
        /// enemies come back at that moment.
        /// </summary>
        private IEnumerator EndDialogueSequence()
        {
            Door.Open();
            ScriptedMovements[1].Go(OldSellerio.GetInterfaceComponent<IScriptedMovementTarget>());
            yield return new WaitForSeconds(2f);
            Door.Close();
            Sellerio sellerio = GameManager.Instance.ActiveSellerio;
            sellerio.Controllable = Sellerio.ControlFlags.All;
            GameManager.Instance.UnpauseEnemies();
            yield return null;
        }

        /// <summary>
        /// Enemies and the player are stopped before the door opens, and dialogue 5 starts only
        /// after the 2-second walk in and the door closing.
        /// </summary>
        private IEnumerator StartDialogueSequence()
        {
            GameManager.Instance.PauseEnemies();
            Door.Open();
            Sellerio sellerio = GameManager.Instance.ActiveSellerio;
            sellerio.Controllable = Sellerio.ControlFlags.None;
            GameManager.Instance.FocusCamera(OldSellerio, float.MaxValue, 8f);
            ScriptedMovements[0].Go(OldSellerio.GetInterfaceComponent<IScriptedMovementTarget>());
            yield return new WaitForSeconds(2f);
            Door.Close();
            GameManager.Instance.UnfocusCamera();
            DialogueDirector.Trigger(5);
            yield return null;
        }

        /// <summary>
        /// The camera follows the catcher for 8 seconds and is then released.
        /// </summary>
        private IEnumerator StartCatcher()
        {
            Catcher.Patrol = true;
            Catcher.PatrolAfterAlarm = true;
            Catcher.ReactToAlarm = true;
            GameManager.Instance.FocusCamera(this.Catcher, float.MaxValue, 8f);
            yield return new WaitForSeconds(8f);
            GameManager.Instance.UnfocusCamera();
        }
    }
}
