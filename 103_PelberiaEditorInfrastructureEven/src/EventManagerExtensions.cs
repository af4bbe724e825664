/*
 * Extension methods over IEventManager raise events, subscribe, and block or await until an event
 * arrives. Raise publishes at once. The RaiseWhen variants hold the raise in one of two static
 * EventsQueue instances. These queues are shared by every event manager in the process, and the
 * held raises are released when UILoaded or AppInitialized becomes true. The WaitForEvent family
 * subscribes first, runs the caller's action, then waits with a timeout. It reports whether a
 * matching event arrived and whether an optional assertion on its arguments held.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Events;

public static class EventManagerExtensions
{
    /// <summary>
    /// Default wait of 30 seconds.
    /// </summary>
    private const int EventWaitTimeoutMilliseconds = 30000;

    /// <summary>
    /// Setting UILoaded or AppInitialized to true lets the queue's background listener run the held
    /// raises. Setting it back to false starts a new listener, so later raises are held again.
    /// </summary>
    private static readonly EventsQueue UILoadedQueue = new EventsQueue();
    private static readonly EventsQueue AppInitializedQueue = new EventsQueue();

    public static bool UILoaded
    {
        get { return UILoadedQueue.Loaded; }
        set { UILoadedQueue.Loaded = value; }
    }

    public static bool AppInitialized
    {
        get { return AppInitializedQueue.Loaded; }
        set { AppInitializedQueue.Loaded = value; }
    }

    public static void Raise<TEvent>(this IEventManager events) where TEvent : Event<EventArgs>, new()
    {
        events.GetEvent<TEvent>().Publish(EventArgs.Empty);
    }

    public static void Raise<TEvent, TArgs>(this IEventManager events, TArgs args) where TEvent : Event<TArgs>, new()
    {
        events.GetEvent<TEvent>().Publish(args);
    }

    /// <summary>
    /// Once the flag is already true, EventsQueue runs the closure on the calling thread at once.
    /// Otherwise it runs later on the listener's task, with args captured now.
    /// </summary>
    public static void RaiseWhenUILoaded<TEvent>(this IEventManager events) where TEvent : Event<EventArgs>, new()
    {
        UILoadedQueue.Queue(() => events.Raise<TEvent>());
    }

    public static void RaiseWhenUILoaded<TEvent, TArgs>(this IEventManager events, TArgs args) where TEvent : Event<TArgs>, new()
    {
        UILoadedQueue.Queue(() => events.Raise<TEvent, TArgs>(args));
    }

    public static void RaiseWhenAppInitialized<TEvent>(this IEventManager events) where TEvent : Event<EventArgs>, new()
    {
        AppInitializedQueue.Queue(() => events.Raise<TEvent>());
    }

    public static void RaiseWhenAppInitialized<TEvent, TArgs>(this IEventManager events, TArgs args) where TEvent : Event<TArgs>, new()
    {
        AppInitializedQueue.Queue(() => events.Raise<TEvent, TArgs>(args));
    }

    public static IEventSubscription SubscribeSync<TEvent>(this IEventManager events, Action<EventArgs> handler, ThreadOption threadOption = ThreadOption.PublisherThread) where TEvent : Event<EventArgs>, new()
    {
        return events.GetEvent<TEvent>().Subscribe(handler, threadOption);
    }

    public static IEventSubscription SubscribeSync<TEvent, TArgs>(this IEventManager events, Action<TArgs> handler, ThreadOption threadOption = ThreadOption.PublisherThread) where TEvent : Event<TArgs>, new()
    {
        return events.GetEvent<TEvent>().Subscribe(handler, threadOption);
    }

    public static bool WaitForEvent<TEvent>(this IEventManager eventManager, Action action) where TEvent : Event<EventArgs>, new()
    {
        return WaitForEvent<TEvent, EventArgs>(eventManager, action);
    }

    public static bool WaitForEvent<TEvent, TArgs>(this IEventManager eventManager, Action action) where TEvent : Event<TArgs>, new()
    {
        return WaitForEvent<TEvent, TArgs>(eventManager, action, EventWaitTimeoutMilliseconds);
    }

    /// <summary>
    /// The subscription is made before action runs, so an event published synchronously inside
    /// action still signals. The using order disposes the subscription before the AutoResetEvent,
    /// so no late handler calls Set on a disposed handle. WaitOne returns false on timeout.
    /// </summary>
    public static bool WaitForEvent<TEvent, TArgs>(this IEventManager eventManager, Action action, int timeoutMilliseconds) where TEvent : Event<TArgs>, new()
    {

        using var sync = new AutoResetEvent(false);
        using (eventManager.SubscribeSync<TEvent, TArgs>(_ => sync.Set()))
        {
            action();

            return sync.WaitOne(timeoutMilliseconds);
        }
    }

    public static bool WaitForEvent<TEvent, TArgs>(this IEventManager eventManager, Action action, Func<TArgs, bool> assertion, int timeoutMilliseconds) where TEvent : Event<TArgs>, new()
    {
        return WaitForEvent<TEvent, TArgs>(eventManager, action, _ => true, assertion, timeoutMilliseconds);
    }

    public static bool WaitForEvent<TEvent, TArgs>(this IEventManager eventManager, Action action, Func<TArgs, bool> predicate, Func<TArgs, bool> assertion, int timeoutMilliseconds) where TEvent : Event<TArgs>, new()
    {
        TArgs args = default(TArgs);

        using var sync = new AutoResetEvent(false);
        // The handler runs on BackgroundThread and stores every event's args before testing
        // predicate. After the wait, args holds the most recent event received, matching or not.
        using (eventManager.SubscribeSync<TEvent, TArgs>(ai =>
        {
            args = ai;

            if (predicate(args))
            {
                sync.Set();
            }
        }, ThreadOption.BackgroundThread))
        {
            action();

            if (sync.WaitOne(timeoutMilliseconds))
            {
                // A null assertion counts as success. On timeout the assertion is never called and
                // the result is false.
                return assertion?.Invoke(args) ?? true;
            }

            return false;
        }
    }

    public static Task<bool> WaitForEventAsync<TEvent, TArgs>(this IEventManager eventManager, Func<Task> action) where TEvent : Event<TArgs>, new()
    {
        return eventManager.WaitForEventAsync<TEvent, TArgs>(action, EventWaitTimeoutMilliseconds);
    }

    public static Task<bool> WaitForEventAsync<TEvent, TArgs>(this IEventManager eventManager, Func<Task> action, int timeoutMilliseconds) where TEvent : Event<TArgs>, new()
    {
        return eventManager.WaitForEventAsync<TEvent, TArgs>(action, _ => true, null, timeoutMilliseconds);
    }

    /// <summary>
    /// This is the awaitable form: SemaphoreSlim.WaitAsync avoids blocking a thread while waiting,
    /// and the handler runs on the publisher's thread. With the shorter overloads, predicate
    /// accepts every event and assertion is null, so the result only says whether any event arrived
    /// in time.
    /// </summary>
    public static async Task<bool> WaitForEventAsync<TEvent, TArgs>(this IEventManager eventManager, Func<Task> action,
        Func<TArgs, bool> predicate, Func<TArgs, bool> assertion = null, int timeoutMilliseconds = EventWaitTimeoutMilliseconds) where TEvent : Event<TArgs>, new()
    {
        TArgs args = default(TArgs);

        var sync = new SemaphoreSlim(0);
        using (eventManager.SubscribeSync<TEvent, TArgs>(ai =>
        {
            args = ai;

            if (predicate(args))
            {
                sync.Release();
            }
        }, ThreadOption.PublisherThread))
        {
            await action();

            // The && short-circuits, so assertion runs only when the semaphore was released before
            // the timeout.
            return await sync.WaitAsync(timeoutMilliseconds) && (assertion?.Invoke(args) ?? true);
        }
    }
}
