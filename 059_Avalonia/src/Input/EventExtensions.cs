/*
 * Turns closing and input events into observables. Each Events overload wraps its argument in a
 * small adapter, and the adapter's properties attach to the underlying event only while something
 * is subscribed.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Input;
#pragma warning disable 1591

namespace Avalonia.Input
{
    public static class EventExtensions
    {
        public static RxICloseableEvents Events(this ICloseable item) => new RxICloseableEvents(item);
        
        public static RxIInputElementEvents Events(this IInputElement item) => new RxIInputElementEvents(item);
        
        public static RxInputElementEvents Events(this InputElement item) => new RxInputElementEvents(item);
    }
    
    public class RxICloseableEvents
    {
        private readonly ICloseable _data;

        public RxICloseableEvents(ICloseable data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Every read of this property builds a new observable. The sender is dropped, so
        /// subscribers see only the EventArgs, and disposing a subscription removes the handler
        /// again.
        /// </summary>
        public IObservable<EventArgs> Closed => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Closed += x,
            x => _data.Closed -= x);
    }
}
