using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Styling;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the SelectingItemsControl type
    /// </summary>
    public class RxSelectingItemsControlEvents : RxTemplatedControlEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly SelectingItemsControl _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxSelectingItemsControlEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxSelectingItemsControlEvents(SelectingItemsControl data) : base(data)
        {
            // The field is typed as SelectingItemsControl so SelectionChanged can be reached,
            // while the base keeps the templated-control reference.
            _data = data;
        }


        /// <summary>
        /// Gets the event SelectionChanged as an observable
        /// </summary>
        /// <returns>An observable SelectionChanged</returns>
        public IObservable<SelectionChangedEventArgs> SelectionChanged => Observable.FromEvent<EventHandler<SelectionChangedEventArgs>, SelectionChangedEventArgs>(
            eventHandler =>
            {
                // Subscribers run synchronously on the thread that raises the event, so blocking
                // work here delays the raising control.
                return delegate(object sender, SelectionChangedEventArgs e) { eventHandler(e); };
            },
            x => _data.SelectionChanged += x,
            x => _data.SelectionChanged -= x);
    }
}
