/*
 * Adds event-manager access to the service base. Status messages are raised as StatusInfoEvent,
 * and handlers are subscribed to pub-sub events by event type. Every subscription is added to
 * Disposables, so it ends when the service is disposed.
 */
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services;

public abstract class ServiceWithEvents : ServiceBase
{
    #region Properties

    protected IEventManager EventsManager { get; }

    #endregion

    #region Constructors

    protected ServiceWithEvents(IEventManager eventsManager)
    {
        EventsManager = eventsManager;
    }

    #endregion

    #region Methods

    /// <summary>
    /// The detailed message is optional and is passed as null when omitted.
    /// </summary>
    protected void SendStatusUpdate(string infoMsg, string detailedMsg = null)
    {
        EventsManager.Raise<StatusInfoEvent, StatusInfoEventArgs>(new StatusInfoEventArgs
        {
            InfoMessage = infoMsg,
            DetailedMessage = detailedMsg
        });
    }

    protected void Subscribe<TEvent, TArg>(Action<TArg> handler)
        where TEvent : PubSubEvent<TArg>
    {
        // The shorter overloads funnel into the full one with publisher-thread delivery, no
        // exception observer and no filter.
        Subscribe<TEvent, TArg>(handler, ThreadOption.PublisherThread);
    }

    protected void Subscribe<TEvent, TArg>(
        Action<TArg> handler,
        ThreadOption threadOption) where TEvent : PubSubEvent<TArg>
    {
        Subscribe<TEvent, TArg>(handler, threadOption, null);
    }

    protected void Subscribe<TEvent, TArg>(
        Action<TArg> handler,
        ThreadOption threadOption = ThreadOption.PublisherThread, IObserver<Exception> exceptionHandler = null,
        Predicate<TArg> filter = null) where TEvent : PubSubEvent<TArg>
    {
        // DisposeWith ties the subscription to this service's Disposables, so unsubscribing
        // happens when they are disposed.
        EventsManager.GetEvent<TEvent>()
            .Subscribe(handler, threadOption, exceptionHandler, filter)
            .DisposeWith(Disposables);
    }

    protected void SubscribeAsync<TEvent, TArg>(Func<TArg, Task> handler)
        where TEvent : PubSubEvent<TArg>
    {
        SubscribeAsync<TEvent, TArg>(handler, ThreadOption.PublisherThread);
    }

    protected void SubscribeAsync<TEvent, TArg>(
        Func<TArg, Task> handler,
        ThreadOption threadOption) where TEvent : PubSubEvent<TArg>
    {
        SubscribeAsync<TEvent, TArg>(handler, threadOption, null);
    }

    protected void SubscribeAsync<TEvent, TArg>(
        Func<TArg, Task> handler,
        ThreadOption threadOption = ThreadOption.PublisherThread, IObserver<Exception> exceptionHandler = null,
        Predicate<TArg> filter = null) where TEvent : PubSubEvent<TArg>
    {
        // This works like the synchronous path but for handlers returning a Task, and the
        // subscription is tracked the same way.
        EventsManager.GetEvent<TEvent>()
            .SubscribeAsync(handler, threadOption, exceptionHandler, filter)
            .DisposeWith(Disposables);
    }

    #endregion
}
