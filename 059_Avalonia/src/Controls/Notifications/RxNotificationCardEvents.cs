using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Styling;

namespace Avalonia.Controls.Notifications
{
    /// <summary>
    /// Events helper class for the NotificationCard type
    /// </summary>
    public class RxNotificationCardEvents : RxTemplatedControlEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly NotificationCard _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxNotificationCardEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxNotificationCardEvents(NotificationCard data) : base(data)
        {
            // The base constructor receives the same card, so templated-control events are exposed
            // alongside NotificationClosed.
            _data = data;
        }


        /// <summary>
        /// Gets the event NotificationClosed as an observable
        /// </summary>
        /// <returns>An observable NotificationClosed</returns>
        public IObservable<RoutedEventArgs> NotificationClosed => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(
            eventHandler =>
            {
                // Subscribing attaches a handler to the card, so the subscription should be
                // disposed to release the subscriber.
                return delegate(object sender, RoutedEventArgs e) { eventHandler(e); };
            },
            x => _data.NotificationClosed += x,
            x => _data.NotificationClosed -= x);
    }
}
