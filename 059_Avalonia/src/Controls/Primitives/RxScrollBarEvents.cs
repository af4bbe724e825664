using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Styling;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the ScrollBar type
    /// </summary>
    public class RxScrollBarEvents : RxTemplatedControlEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly ScrollBar _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxScrollBarEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxScrollBarEvents(ScrollBar data) : base(data)
        {
            // Passing the scroll bar to the base also exposes TemplateApplied and the control
            // events through this wrapper.
            _data = data;
        }


        /// <summary>
        /// Gets the event Scroll as an observable
        /// </summary>
        /// <returns>An observable Scroll</returns>
        public IObservable<ScrollEventArgs> Scroll => Observable.FromEvent<EventHandler<ScrollEventArgs>, ScrollEventArgs>(
            eventHandler =>
            {
                // The args are forwarded as they are, so any value change they carry arrives at
                // the subscriber unchanged and in the order raised.
                return delegate(object sender, ScrollEventArgs e) { eventHandler(e); };
            },
            x => _data.Scroll += x,
            x => _data.Scroll -= x);
    }
}
