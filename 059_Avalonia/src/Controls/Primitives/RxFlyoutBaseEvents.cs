using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Styling;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the FlyoutBase type
    /// </summary>
    public class RxFlyoutBaseEvents : RxAvaloniaObjectEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly FlyoutBase _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxFlyoutBaseEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxFlyoutBaseEvents(FlyoutBase data) : base(data)
        {
            // This wrapper keeps the flyout referenced, so the flyout lives at least as long as
            // the wrapper does.
            _data = data;
        }


        /// <summary>
        /// Gets the event Closed as an observable
        /// </summary>
        /// <returns>An observable Closed</returns>
        public IObservable<EventArgs> Closed => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler =>
            {
                // The sender is dropped, so subscribers see only the event args and must capture
                // the flyout themselves if they need it.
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
                // Each subscription attaches its own handler when subscribed and detaches it on
                // dispose, and nothing is attached before that.
                return delegate(object sender, EventArgs e) { eventHandler(e); };
            },
            x => _data.Opened += x,
            x => _data.Opened -= x);
    }
}
