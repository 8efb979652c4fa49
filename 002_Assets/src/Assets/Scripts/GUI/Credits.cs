/*
 * Scrolls a credits roll upward at Speed units per second of clamped real time. It stops once
 * Length units have rolled or the player presses Cancel or Back, then puts the roll back at its
 * start and either exits to the menu or hides itself. Play starts it, and calling Play while it is
 * already rolling does nothing.
 */
using UnityEngine;

namespace Assets.Scripts.GUI
{
    public class Credits : MonoBehaviour
    {
        public Transform Roll;
        public float Speed = 60f;
        public float Length = 2000f;
        public CreditsPostAction PostAction;

        private CreditsState state = CreditsState.BeforeRolling;
        private Vector3 startPosition;
        private float rolled;

        public CreditsState GetState()
        {
            return state;
        }

        public void Play()
        {
            if (state == CreditsState.Rolling)
                return;

            // Stored on each Play so that Finish can restore the roll to where it started.
            startPosition = Roll.localPosition;
            rolled = 0f;
            state = CreditsState.Rolling;
        }

        private void Update()
        {
            if (state != CreditsState.Rolling)
                return;

            rolled += Speed * CustomTime.guiDeltaTime;
            Roll.localPosition = startPosition + Vector3.up * rolled;

            if (rolled >= Length || GameManager.Instance.Controls.Cancel() || GameManager.Instance.Controls.Back())
                Finish();
        }

        private void Finish()
        {
            Roll.localPosition = startPosition;
            state = CreditsState.BeforeRolling;

            if (PostAction == CreditsPostAction.ReturnToMainMenu)
                GameManager.Instance.ExitToMenu();
            else
                gameObject.SetActive(false);
        }
    }
}
