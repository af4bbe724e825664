/*
 * Exposes layout events as observables through Events extension methods that return per-object
 * adapters. The adapters here pass the same object to their base adapter's constructor, and each
 * property hooks an event only for the lifetime of a subscription.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Layout;
#pragma warning disable 1591

namespace Avalonia.Layout
{
    public static class EventExtensions
    {
        /// <summary>
        /// The overload is chosen by the static type of the expression, so an AttachedLayout and a
        /// Layoutable get different adapters with different sets of event properties.
        /// </summary>
        public static RxAttachedLayoutEvents Events(this AttachedLayout item) => new RxAttachedLayoutEvents(item);
        
        public static RxLayoutableEvents Events(this Layoutable item) => new RxLayoutableEvents(item);
        
    }
    
    public class RxAttachedLayoutEvents : RxAvaloniaObjectEvents
    {
        private readonly AttachedLayout _data;

        public RxAttachedLayoutEvents(AttachedLayout data) : base(data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Nothing is attached to ArrangeInvalidated until someone subscribes. Each notification
        /// carries only the EventArgs, and the sender is discarded.
        /// </summary>
        public IObservable<EventArgs> ArrangeInvalidated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.ArrangeInvalidated += x,
            x => _data.ArrangeInvalidated -= x);
        
        /// <summary>
        /// This follows the same pattern as ArrangeInvalidated: the handler is added on subscribe
        /// and removed when the subscription is disposed.
        /// </summary>
        public IObservable<EventArgs> MeasureInvalidated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.MeasureInvalidated += x,
            x => _data.MeasureInvalidated -= x);
    }
    
    public class RxLayoutableEvents : RxVisualEvents
    {
        private readonly Layoutable _data;

        public RxLayoutableEvents(Layoutable data) : base(data)
        {
            _data = data;
        }
        
        /// <summary>
        /// The generic EventHandler is used here, so subscribers receive the typed
        /// EffectiveViewportChangedEventArgs rather than plain EventArgs.
        /// </summary>
        public IObservable<EffectiveViewportChangedEventArgs> EffectiveViewportChanged => Observable.FromEvent<EventHandler<EffectiveViewportChangedEventArgs>, EffectiveViewportChangedEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.EffectiveViewportChanged += x,
            x => _data.EffectiveViewportChanged -= x);
        
        public IObservable<EventArgs> LayoutUpdated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.LayoutUpdated += x,
            x => _data.LayoutUpdated -= x);
    }
    
}
