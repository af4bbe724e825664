using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Styling;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the PickerPresenterBase type
    /// </summary>
    public class RxPickerPresenterBaseEvents : RxTemplatedControlEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly PickerPresenterBase _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxPickerPresenterBaseEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxPickerPresenterBaseEvents(PickerPresenterBase data) : base(data)
        {
            // The base constructor receives the same presenter, so templated-control events are
            // exposed alongside Confirmed and Dismissed.
            _data = data;
        }


        /// <summary>
        /// Gets the event Confirmed as an observable
        /// </summary>
        /// <returns>An observable Confirmed</returns>
        public IObservable<EventArgs> Confirmed => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler =>
            {
                // The sender is dropped, so subscribers get only the args and must hold the
                // presenter themselves to reach its value.
                return delegate(object sender, EventArgs e) { eventHandler(e); };
            },
            x => _data.Confirmed += x,
            x => _data.Confirmed -= x);


        /// <summary>
        /// Gets the event Dismissed as an observable
        /// </summary>
        /// <returns>An observable Dismissed</returns>
        public IObservable<EventArgs> Dismissed => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler =>
            {
                // Dismissed is a separate stream from Confirmed, so a subscriber that wants either
                // outcome must merge the two.
                return delegate(object sender, EventArgs e) { eventHandler(e); };
            },
            x => _data.Dismissed += x,
            x => _data.Dismissed -= x);
    }
}
