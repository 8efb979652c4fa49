/*
 * Builds a buffer from L and R inputs and applies GUI-visibility actions when it spells one of
 * four five-letter codes. LLLLR and RRRRL fire an event to hide or show the GUI, while LLLLL and
 * RRRRR set AllowGUI. The buffer resets after every fifth press, matched or not, so codes count
 * only in blocks of five from the last reset.
 */
namespace Assets.Scripts.Helpers
{
    using UnityEngine;

    public class CheatingConsole : MonoBehaviour
    {
        private const int MAX_CHEAT_LENGTH = 5;

        private int _index;

        private string _cheat = string.Empty;

        void Start()
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log("Cheating console is present. Shame on you.");
            }
        }

        void Update()
        {
            // If both inputs fire in the same frame, L is appended before R.
            if(Singleton<GameManager>.Instance.Controls.CheatL())
            {
                this.InsertCharacter("L");
            }

            if(Singleton<GameManager>.Instance.Controls.CheatR())
            {
                this.InsertCharacter("R");
            }
        }

        private void InsertCharacter(string character)
        {
            this._cheat += character;
            this._index++;

            // The buffer is checked after every press, but only a full five-character string can
            // match a case.
            switch(this._cheat)
            {
                case "LLLLR":
                    EventManager.FireEvent<ChangeGUIVisibilityEvent>(
                        new ChangeGUIVisibilityEvent(null, false));

                    if(Debug.isDebugBuild)
                    {
                        Debug.Log("Cheat code enabled: HIDE GUI");
                    }
                    break;
                case "RRRRL":
                    EventManager.FireEvent<ChangeGUIVisibilityEvent>(
                        new ChangeGUIVisibilityEvent(null, true));

                    if(Debug.isDebugBuild)
                    {
                        Debug.Log("Cheat code enabled: SHOW GUI");
                    }
                    break;
                case "LLLLL":
                    Singleton<GameManager>.Instance.AllowGUI = false;

                    if(Debug.isDebugBuild)
                    {
                        Debug.Log("Cheat code enabled: HIDE GUI PERMANENTLY");
                    }
                    break;
                case "RRRRR":
                    Singleton<GameManager>.Instance.AllowGUI = true;

                    if(Debug.isDebugBuild)
                    {
                        Debug.Log("Cheat code enabled: SHOW GUI PERMANENTLY");
                    }
                    break;
            }

            // Example: pressing R then LLLLR fills "RLLLL" and resets, leaving the later R alone
            // in a new block, so no code matches.
            if(this._index == MAX_CHEAT_LENGTH)
            {
                this._cheat = string.Empty;
                this._index = 0;
            }
        }
    }
}
