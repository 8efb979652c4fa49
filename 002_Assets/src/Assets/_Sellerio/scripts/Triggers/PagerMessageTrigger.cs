using System.Text.RegularExpressions;

using Assets.Scripts.Events;

using UnityEngine;

namespace Assets.Scripts.Triggers
{
    public class PagerMessageTrigger : Triggerable
    {
        /// <summary>
        /// Treated as a language key when it starts with L, two digits, _Objective_, two digits,
        /// e.g. L01_Objective_03; the rest may follow. Any other text is shown as it is.
        /// </summary>
        public string Message;
        /// <summary> How long the message should stay on the screen </summary>
        public float MessageTimeOut = 5;
        public PagerMessageType MessageType;

        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            // Fire event with message to trigger PagerIndicator in UIManager
            EventManager.FireEvent(new PagerMessageEvent(this){
                // Use regex to determine if message is a LanguageFileString
                // then use Language.Get()
                Message = Regex.IsMatch(Message, "^L[0-9]{2}_Objective_[0-9]{2}")
                    ? Language.Get(Message)
                    : Message,

                TimeOut = MessageTimeOut,

                MessageType = MessageType,
            });

            return true;
        }
    }
}
