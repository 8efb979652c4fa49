/*
 * Routes events by type. Each event type keeps one combined delegate holding all its handlers.
 * Firing walks from the event's runtime type up through its base types and calls the handlers
 * registered at each level. Handlers for the declared type T are called directly, and handlers for
 * any other type in the chain go through DynamicInvoke.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

public static class EventManager
{
    private static readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();

    public static void Register<T>(UnityEventHandler<T> handler) where T : BaseEvent
    {
        Delegate registered;
        handlers.TryGetValue(typeof(T), out registered);
        handlers[typeof(T)] = Delegate.Combine(registered, handler);
    }

    public static void Unregister<T>(UnityEventHandler<T> handler) where T : BaseEvent
    {
        Delegate registered;
        if (!handlers.TryGetValue(typeof(T), out registered))
            return;

        registered = Delegate.Remove(registered, handler);
        // When the last handler is removed the key goes too, so later lookups for that type find
        // nothing.
        if (registered == null)
            handlers.Remove(typeof(T));
        else
            handlers[typeof(T)] = registered;
    }

    public static void FireEvent<T>(T data) where T : BaseEvent
    {
        // A null event falls back to typeof(T), and the walk stops before object, so handlers for
        // object are never reached.
        for (var type = data != null ? data.GetType() : typeof(T); type != typeof(object); type = type.BaseType)
        {
            Delegate handler;
            if (!handlers.TryGetValue(type, out handler))
                continue;

            if (type == typeof(T))
            {
                ((UnityEventHandler<T>)handler)(data);
                continue;
            }

            try
            {
                handler.DynamicInvoke(new object[] { data });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception with its original stack trace instead of
                // the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
