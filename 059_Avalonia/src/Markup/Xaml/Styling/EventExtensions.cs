/*
 * Applies the same adapter as for ResourceInclude to StyleInclude: Events wraps the object, and
 * OwnerChanged exposes its event as an observable of EventArgs.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Markup.Xaml.Styling;
#pragma warning disable 1591

namespace Avalonia.Markup.Xaml.Styling
{
    public static class EventExtensions
    {
        public static RxStyleIncludeEvents Events(this StyleInclude item) => new RxStyleIncludeEvents(item);
    }

    public class RxStyleIncludeEvents
    {
        private readonly StyleInclude _data;

        public RxStyleIncludeEvents(StyleInclude data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Only the EventArgs reach subscribers; the StyleInclude that raised the event is not
        /// passed along.
        /// </summary>
        public IObservable<EventArgs> OwnerChanged => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.OwnerChanged += x,
            x => _data.OwnerChanged -= x);
    }
}
