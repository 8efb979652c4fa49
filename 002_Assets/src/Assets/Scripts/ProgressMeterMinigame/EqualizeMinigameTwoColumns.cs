/*
 * Two-meter pressure puzzle. Trigger states 0 and 1 push both meters by fixed steps, a rejected
 * step resets them to 3 and 2 with a warning sound and pager message, and state 2 resets directly.
 * Both targets are 6. Once Update sees both meters on target, it ends the minigame a single time:
 * it disables the push buttons and this trigger, fires the ManualTrigger, plays the success sounds
 * and raises finished and pager events.
 */
using UnityEngine;
using Assets.Scripts.Events;

namespace Assets.Scripts.ProgressMeter
{
    public class EqualizeMinigameTwoColumns : Triggerable
    {
        public AudioSource AudioResettingValues;
        public AudioSource AudioPressureEqualized;
        public AudioSource AudioPressureEqualizedBeep;
        
        private ProgressMeter _meter1;
        private ProgressMeter _meter2;
        
        private ManualTrigger _trigger;

        /// <summary>
        /// Cleared when the puzzle is solved and saved with the level, so a loaded solved puzzle
        /// neither rechecks the meters nor accepts triggers.
        /// </summary>
        [SerializeThis]
        private bool _isMinigameActive = true;

        #region Serialized Fields


        [SerializeField]
        protected PushButton[] InputSources = null;
        #endregion


        protected override void Awake ()
        {
            base.Awake ();
            
            _meter1 = FindChildRecursive(CachedTransform, "ProgressMeter1").GetComponent<ProgressMeter>();
            _meter2 = FindChildRecursive (CachedTransform, "ProgressMeter2").GetComponent<ProgressMeter>();

            _trigger = GetComponent<ManualTrigger>();

            if (this.IsBeingDeserialized ())
                return;
            
            _meter1.SetTargetValue (6);
            _meter2.SetTargetValue (6);
            //Trigger immer möglich
            TriggerState = 2;
            TriggerEnabled = true;
        }

        /// <summary>
        /// Start resets silently, so the initial values 3 and 2 are set without the warning sound
        /// or message; a loaded level keeps its saved values instead.
        /// </summary>
        private void Start()
        {
            
            if (this.IsBeingDeserialized())
                return;
            Reset(false);
        }

        private void Update()
        {
            if (LevelSerializer.IsDeserializing)
                return;
            if (!_isMinigameActive)
                return;
            
            // Both meters must equal their targets in the same frame. Example solution from 3,2:
            // state 0 gives 5,3, state 1 gives 4,5, and state 0 gives 6,6.
            if (!_meter1.TargetValueReached () || !_meter2.TargetValueReached ())
                return;
            
            _isMinigameActive = false;

            if (InputSources != null)
            {
                for (int i = 0; i < InputSources.Length; i++)
                {
                    InputSources[i].IsEnabled = false;
                }
            }

            _trigger.DoTrigger ();
            TriggerEnabled = false;

            if (AudioPressureEqualizedBeep != null) {
                AudioPressureEqualizedBeep.Play ();
            }

            if (AudioPressureEqualized != null) {
                AudioPressureEqualized.PlayDelayed (0.5f);
            }

            EventManager.FireEvent (new MinigameFinishedEvent (this));
            EventManager.FireEvent(new PagerMessageEvent(this) { MessageType = PagerMessageType.PuzzleSolved, TimeOut = 3f });
        }
        
        protected override bool DoTrigger(int triggerState, GameObject sender)
        {

            if (!_isMinigameActive)
                return false;


            bool resultMeter1 = true;
            bool resultMeter2 = true;
            // Both meters are stepped even when the first one rejects, so meter2 can move just
            // before the reset. For example, from 5,3 state 0 would put meter1 at 7, above the
            // target of 6, so meter2 goes to 4 and then both reset.
            switch (triggerState) {
                case 0:
                    resultMeter1 = _meter1.SetRelativeValue (2);
                    resultMeter2 = _meter2.SetRelativeValue (1);
                    if(!(resultMeter1 && resultMeter2))
                        Reset (true);
                    return true;
                case 1:
                    resultMeter1 = _meter1.SetRelativeValue (-1);
                    resultMeter2 = _meter2.SetRelativeValue (2);

                    if (!(resultMeter1 && resultMeter2))
                        Reset (true);
                    return true;
                case 2:
                    Reset (true);
                    return true;
                default:
                    return false;
            }
        }

        private void Reset(bool useAudio = true)
        {
            TriggerState = 2;
            _meter1.SetAbsoluteValue (3);
            _meter2.SetAbsoluteValue (2);

            if(useAudio && AudioResettingValues != null)
                AudioResettingValues.Play();

            if(useAudio)
                EventManager.FireEvent(new PagerMessageEvent(this) { Message = "WARNING - PRESSURE TOO HIGH:\nResetting pressure system", TimeOut = 4f, MessageType = PagerMessageType.Other });
        }
    }
}
