/*
 * A pager message event with a default timeout of five seconds. Its Message getter remembers the
 * latest objective across all instances.
 */
namespace Assets.Scripts.Events
{
    public class PagerMessageEvent : BaseEvent
    {
        private static string lastObjective = string.Empty;
        private string message;

        public PagerMessageEvent(object sender) : base(sender)
        {
            TimeOut = 5f;
        }

        public PagerMessageType MessageType { get; set; }

        /// <summary> Seconds the message stays on the pager. </summary>
        public float TimeOut { get; set; }

        public bool DisableAnimation { get; set; }

        public string Message
        {
            get
            {
                if (MessageType != PagerMessageType.ObjectiveUpdate)
                    return message ?? string.Empty;
                // For ObjectiveUpdate, a non-null message replaces the shared last objective, even
                // though this happens on a read. A null message returns whatever objective any
                // instance last stored.
                if (message != null)
                    lastObjective = message;
                return lastObjective;
            }
            set { message = value; }
        }
    }
}
