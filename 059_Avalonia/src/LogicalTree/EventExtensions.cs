/*
 * Wraps child-index and logical-tree attachment events as observables. Events picks an adapter by
 * the static type of its argument, and each adapter property hooks the stored object's event only
 * for the lifetime of a subscription.
 */
using System;
using System.Reactive.Linq;
using Avalonia.LogicalTree;
#pragma warning disable 1591

namespace Avalonia.LogicalTree
{
    public static class EventExtensions
    {
        public static RxIChildIndexProviderEvents Events(this IChildIndexProvider item) => new RxIChildIndexProviderEvents(item);
        
        public static RxILogicalEvents Events(this ILogical item) => new RxILogicalEvents(item);
    }
    
    public class RxIChildIndexProviderEvents
    {
        private readonly IChildIndexProvider _data;

        public RxIChildIndexProviderEvents(IChildIndexProvider data)
        {
            _data = data;
        }
        
        /// <summary>
        /// The sender is discarded, so a subscriber that needs the provider must capture it itself,
        /// for example from the object it passed to Events.
        /// </summary>
        public IObservable<ChildIndexChangedEventArgs> ChildIndexChanged => Observable.FromEvent<EventHandler<ChildIndexChangedEventArgs>, ChildIndexChangedEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.ChildIndexChanged += x,
            x => _data.ChildIndexChanged -= x);
    }
    
    public class RxILogicalEvents
    {
        private readonly ILogical _data;

        public RxILogicalEvents(ILogical data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Attach and detach are separate streams. To track membership, a subscriber has to combine
        /// both, since each observable reports only its own event.
        /// </summary>
        public IObservable<LogicalTreeAttachmentEventArgs> AttachedToLogicalTree => Observable.FromEvent<EventHandler<LogicalTreeAttachmentEventArgs>, LogicalTreeAttachmentEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.AttachedToLogicalTree += x,
            x => _data.AttachedToLogicalTree -= x);
        
        /// <summary>
        /// Disposing the subscription is what unhooks DetachedFromLogicalTree. A subscription that
        /// is never disposed keeps the handler attached to the object.
        /// </summary>
        public IObservable<LogicalTreeAttachmentEventArgs> DetachedFromLogicalTree => Observable.FromEvent<EventHandler<LogicalTreeAttachmentEventArgs>, LogicalTreeAttachmentEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.DetachedFromLogicalTree += x,
            x => _data.DetachedFromLogicalTree -= x);
    }
}
