using System.Collections.Generic;

using Assets.Scripts.Events;

using UnityEngine;

namespace Assets.Scripts.Triggers
{
    /// <summary>
    /// Starts an analytics timed event named by RoomID when the rigidbody named Sellerio enters,
    /// and stops it when it leaves.
    /// </summary>
    public class AnalyticsPortalTrigger : GameBaseBehaviour
    {
        public TriggerHelper Helper;

        // ID of this room, used by analytics
        public string RoomID;
        
        void Start()
        {
            // Register triggers for entering/exiting a room
            Helper.TriggerEnter += HelperOnTriggerEnter;
            Helper.TriggerExit += HelperOnTriggerExit;
        }
        
        /// <summary>
        /// Unsubscribe so Helper does not keep calling into this destroyed behaviour.
        /// </summary>
        void OnDestroy()
        {
            // Unregister trigger events
            Helper.TriggerEnter -= HelperOnTriggerEnter;
            Helper.TriggerExit -= HelperOnTriggerExit;
        }

        /// <summary>
        /// Colliders without a rigidbody are ignored. The match is by object name, so renaming that
        /// object stops these events.
        /// </summary>
        private void HelperOnTriggerExit(TriggerHelper sender, Collider other)
        {
            // Check if Sellerio
            if (other.attachedRigidbody == null || !other.attachedRigidbody.name.Equals("Sellerio"))
                return;

            // Signal analytics to stop the relevant timed event
            var data = new EventStopAnalyticsTimedEvent(this, RoomID, new Dictionary<string, string>());
            EventManager.FireEvent(data);
        }

        private void HelperOnTriggerEnter(TriggerHelper sender, Collider other)
        {
            // Check if Sellerio
            if (other.attachedRigidbody == null || !other.attachedRigidbody.name.Equals("Sellerio"))
                return;

            // Signal analytics to add new timed event
            var data = new EventStartAnalyticsTimedEvent(this, RoomID);
            EventManager.FireEvent(data);
        }
    }
}
