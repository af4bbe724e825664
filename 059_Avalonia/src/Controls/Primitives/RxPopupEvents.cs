using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.VisualTree;
using Avalonia.Collections;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the Popup type
    /// </summary>
    public class RxPopupEvents : RxControlEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly Popup _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxPopupEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxPopupEvents(Popup data) : base(data)
        {
            // The field is typed as Popup so the popup-specific events can be reached, while the
            // base keeps the general control reference.
            _data = data;
        }


        /// <summary>
        /// Gets the event Closed as an observable
        /// </summary>
        /// <returns>An observable Closed</returns>
        public IObservable<EventArgs> Closed => Observable.FromEvent<EventHandler<EventArgs>, EventArgs>(
            eventHandler =>
            {
                // Closed is declared with the generic handler type here and Opened with the plain
                // one, and each FromEvent type argument must match its event.
                return delegate(object sender, EventArgs e) { eventHandler(e); };
            },
            x => _data.Closed += x,
            x => _data.Closed -= x);


        /// <summary>
        /// Gets the event Opened as an observable
        /// </summary>
        /// <returns>An observable Opened</returns>
        public IObservable<EventArgs> Opened => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler =>
            {
                // The handler is attached only while a subscription is live, so opens that happen
                // before subscribing are not replayed.
                return delegate(object sender, EventArgs e) { eventHandler(e); };
            },
            x => _data.Opened += x,
            x => _data.Opened -= x);
    }
}
