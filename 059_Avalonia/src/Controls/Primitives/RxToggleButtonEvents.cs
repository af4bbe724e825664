using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the ToggleButton type
    /// </summary>
    public class RxToggleButtonEvents : RxButtonEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly ToggleButton _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxToggleButtonEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxToggleButtonEvents(ToggleButton data) : base(data)
        {
            // The base is the button wrapper, so Click and the other button events come along with
            // the three toggle states.
            _data = data;
        }


        /// <summary>
        /// Gets the event Checked as an observable
        /// </summary>
        /// <returns>An observable Checked</returns>
        public IObservable<RoutedEventArgs> Checked => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(
            eventHandler =>
            {
                // Checked, Indeterminate and Unchecked are separate streams, so tracking the full
                // state means merging all three.
                return delegate(object sender, RoutedEventArgs e) { eventHandler(e); };
            },
            x => _data.Checked += x,
            x => _data.Checked -= x);


        /// <summary>
        /// Gets the event Indeterminate as an observable
        /// </summary>
        /// <returns>An observable Indeterminate</returns>
        public IObservable<RoutedEventArgs> Indeterminate => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(
            eventHandler =>
            {
                // Only subscriptions that exist when the state changes see it, and the current
                // state is never emitted on subscribe.
                return delegate(object sender, RoutedEventArgs e) { eventHandler(e); };
            },
            x => _data.Indeterminate += x,
            x => _data.Indeterminate -= x);


        /// <summary>
        /// Gets the event Unchecked as an observable
        /// </summary>
        /// <returns>An observable Unchecked</returns>
        public IObservable<RoutedEventArgs> Unchecked => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(
            eventHandler =>
            {
                // Routed args are passed through as they are, so marking them handled here affects
                // later handlers of the same raise.
                return delegate(object sender, RoutedEventArgs e) { eventHandler(e); };
            },
            x => _data.Unchecked += x,
            x => _data.Unchecked -= x);
    }
}
