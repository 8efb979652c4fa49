/*
 * Runs level-specific actions picked by the trigger state: showing and powering a control panel,
 * switching it off, adding stealth to the player's controls, enabling a set of steam vents, or
 * reporting a solved puzzle.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Ep1L01
{
    public class SpecialHandler : Triggerable
    {
        public GameObject PanControl;

        public GameObject[] SteamVents;

        public GameObject TrainPuzzleCenter;

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Trigger states 1 and 3 and any other unlisted value do nothing, and the method returns
        /// true in every case.
        /// </summary>
        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            switch(triggerState)
            {
                // Unlock handler
                case 0:
                    // The panel object is activated before its child ActiveObject is looked up and
                    // turned on.
                    PanControl.SetActive(true);
                    PanControl.GetComponentInChildren<ActiveObject>().TurnOn(true);
                    break;
                case 2:
                    PanControl.GetComponentInChildren<ActiveObject>().TurnOff(Color.yellow, true);
                    break;
                // Unlock stealth
                case 4:
                    // The bitwise OR adds the Stealth flag and keeps every control flag the player
                    // already has.
                    GameManager.Instance.ActiveSellerio.Controllable |= Sellerio.ControlFlags.Stealth;
                    break;
                // Enable steamvents
                case 5:
                    // Each entry in SteamVents must carry a SteamVentTimed component, because the
                    // result of GetComponent is used without a null check.
                    for(int i = 0; i < SteamVents.Length; ++i)
                        SteamVents[i].GetComponent<Game.SteamVent.SteamVentTimed>().Enable(true);
                    break;
                case 6:
                    // The minigame-finished event goes out first, then a pager message of type
                    // PuzzleSolved with a 3 second timeout.
                    EventManager.FireEvent(new MinigameFinishedEvent(this));
                    EventManager.FireEvent(new Assets.Scripts.Events.PagerMessageEvent(this)
                    {
                        MessageType = Assets.Scripts.Events.PagerMessageType.PuzzleSolved,
                        TimeOut = 3f
                    });
                    break;
                default:
                    break;
            }

            return true;
        }
    }
}
