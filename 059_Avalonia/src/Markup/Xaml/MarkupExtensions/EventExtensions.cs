/*
 * Gives ResourceInclude an Events extension whose adapter turns OwnerChanged into an observable of
 * EventArgs. The handler is added on subscription and removed on disposal.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
#pragma warning disable 1591

namespace Avalonia.Markup.Xaml.MarkupExtensions
{
    public static class EventExtensions
    {
        public static RxResourceIncludeEvents Events(this ResourceInclude item) => new RxResourceIncludeEvents(item);
    }

    public class RxResourceIncludeEvents
    {
        private readonly ResourceInclude _data;

        public RxResourceIncludeEvents(ResourceInclude data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Each read of this property builds a fresh observable, and only the EventArgs are
        /// forwarded, not the sender.
        /// </summary>
        public IObservable<EventArgs> OwnerChanged => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.OwnerChanged += x,
            x => _data.OwnerChanged -= x);
    }
}
