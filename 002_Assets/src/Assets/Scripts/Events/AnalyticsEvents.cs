/*
 * Event types that carry analytics data: a named event with object-valued parameters, a data-free
 * error signal, and start and stop markers for a timed event. The start marker stamps real time
 * since startup when it is built. The classes only hold data that listeners receive through
 * BaseEvent.
 */
using System.Collections.Generic;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Events
{
    public class EventSendAnalyticsEvent : BaseEvent
    {
        public EventSendAnalyticsEvent(object sender, ServicesManager.AnalyticsEvent analyticsEvent, Dictionary<string, object> parameters)
            : this(sender, analyticsEvent.ToString(), parameters) { }

        public EventSendAnalyticsEvent(object sender, string name, Dictionary<string, object> parameters) : base(sender)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; private set; }
        public Dictionary<string, object> Parameters { get; private set; }
    }

    public class EventSendAnalyticsError : BaseEvent
    {
        public EventSendAnalyticsError(object sender) : base(sender) { }
    }

    public class EventStartAnalyticsTimedEvent : BaseEvent
    {
        public EventStartAnalyticsTimedEvent(object sender, string name) : base(sender)
        {
            Name = name;
            // Read at construction from realtimeSinceStartup, which ignores time scale and pauses,
            // so the event must be built when timing starts.
            TimeFromStartup = Time.realtimeSinceStartup;
        }

        public string Name { get; private set; }
        public float TimeFromStartup { get; private set; }
    }

    public class EventStopAnalyticsTimedEvent : BaseEvent
    {
        /// <summary>
        /// Unlike EventSendAnalyticsEvent, parameters here are string-valued.
        /// </summary>
        public EventStopAnalyticsTimedEvent(object sender, string name, Dictionary<string, string> parameters) : base(sender)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; private set; }
        public Dictionary<string, string> Parameters { get; private set; }
    }
}
