/*
 * Event<TArg> is a typed front for an IEvent<TArg> that EventManager creates and attaches through
 * SetEvent. Every publish and subscribe call is forwarded to that inner event unchanged. The
 * shorter overloads fill in PublisherThread, no exception handler and no filter.
 * EventManager.GetEvent runs SetEvent before handing the object out, so callers see it ready to
 * use.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Events;

public class Event<TArg> : EventBase, IEvent<TArg>
{
    /// <summary>
    /// Stays null until SetEvent runs, and every forwarding method below dereferences it.
    /// </summary>
    private IEvent<TArg> _event;

    public void SetEvent(IEvent<TArg> @event)
    {
        _event = @event;
    }

    public virtual void Publish(TArg arg)
    {
        _event.Publish(arg);
    }

    public virtual IEventSubscription Subscribe(Action<TArg> handler)
    {
        // The three-argument call binds to the full overload below, with filter left at its
        // default of null.
        return Subscribe(handler, ThreadOption.PublisherThread, null);
    }

    public virtual IEventSubscription Subscribe(Action<TArg> handler, ThreadOption threadOption)
    {
        return Subscribe(handler, threadOption, null);
    }

    public virtual IEventSubscription Subscribe(Action<TArg> handler,
        ThreadOption threadOption = ThreadOption.PublisherThread,
        IObserver<Exception> exceptionHandler = null,
        Predicate<TArg> filter = null)
    {
        return _event.Subscribe(handler, threadOption, exceptionHandler, filter);
    }

    public virtual IEventSubscription SubscribeAsync(Func<TArg, Task> handler)
    {
        return SubscribeAsync(handler, ThreadOption.PublisherThread, null);
    }

    public virtual IEventSubscription SubscribeAsync(Func<TArg, Task> handler, ThreadOption threadOption)
    {
        return SubscribeAsync(handler, threadOption, null);
    }

    public virtual IEventSubscription SubscribeAsync(Func<TArg, Task> handler,
        ThreadOption threadOption = ThreadOption.PublisherThread,
        IObserver<Exception> exceptionHandler = null,
        Predicate<TArg> filter = null)
    {
        return _event.SubscribeAsync(handler, threadOption, exceptionHandler, filter);
    }
}
