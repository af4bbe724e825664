/*
 * EventManager hands out one event object per event type, creating it on first request. It builds
 * that object, finds its Event<> argument type and asks the subclass for a matching native event
 * through CreateNativeEvent. It then attaches the native event with SetEvent. Creation and lookup
 * share a single lock on the dictionary, so concurrent first requests end with one instance.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Editor.Infrastructure.Events;

public abstract class EventManager : IEventManager
{
    protected abstract object CreateNativeEvent(Type argumentType);

    public TEventType GetEvent<TEventType>() where TEventType : EventBase
    {
        lock (events)
        {
            EventBase evt;
            // Say class Saved : Event<string>: GetBaseType returns Event<string>, eventType is
            // string, CreateNativeEvent(typeof(string)) must return an IEvent<string>, and
            // SetEvent receives it through reflection.
            if (!events.TryGetValue(typeof(TEventType), out evt))
            {
                var newEvent = (TEventType) Activator.CreateInstance(typeof(TEventType));
                events[typeof(TEventType)] = newEvent;

                var argumentType = GetBaseType(typeof(TEventType));

                var genericArgs = argumentType.GetGenericArguments();

                var eventType = genericArgs.First();

                var setEvent = argumentType.GetMethod("SetEvent");

                var native = CreateNativeEvent(eventType);

                setEvent.Invoke(newEvent, new object[] {native});

                return newEvent;
            }

            return (TEventType) evt;
        }
    }

    private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

    /// <summary>
    /// Climbs BaseType until it reaches a closed Event&lt;&gt; type, so TEventType must derive from
    /// Event&lt;&gt; somewhere in its chain.
    /// </summary>
    private Type GetBaseType(Type type)
    {
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Event<>))
        {
            return type;
        }

        return GetBaseType(type.BaseType);
    }

    protected virtual TEventType Create<TEventType>() where TEventType : EventBase
    {
        return (TEventType) Activator.CreateInstance(typeof (TEventType));
    }

    /// <summary>
    /// The default handler breaks into an attached debugger, then throws InvalidOperationException
    /// wrapping the reported exception, so anything routed here fails loudly until a handler is
    /// assigned.
    /// </summary>
    public IObserver<Exception> ExceptionHandler { get; set; } = CreateDefaultExceptionHandler();

    private static IObserver<Exception> CreateDefaultExceptionHandler()
    {
        return Observer.Create<Exception>(ex =>
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            throw new InvalidOperationException("Please wire up a default exception handler", ex);
        });
    }
}
