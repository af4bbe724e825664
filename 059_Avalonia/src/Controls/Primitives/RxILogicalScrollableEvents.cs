using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the ILogicalScrollable type
    /// </summary>
    public class RxILogicalScrollableEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly ILogicalScrollable _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxILogicalScrollableEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxILogicalScrollableEvents(ILogicalScrollable data)
        {
            // No base class here, so only ScrollInvalidated is exposed and no control-level events
            // come with this wrapper.
            _data = data;
        }


        /// <summary>
        /// Gets the event ScrollInvalidated as an observable
        /// </summary>
        /// <returns>An observable ScrollInvalidated</returns>
        public IObservable<EventArgs> ScrollInvalidated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler =>
            {
                // The property builds a new observable on each read, and every subscription
                // attaches a separate handler to the scrollable.
                return delegate(object sender, EventArgs e) { eventHandler(e); };
            },
            x => _data.ScrollInvalidated += x,
            x => _data.ScrollInvalidated -= x);
    }
}
