/*
 * Provides Events() for selection adapters. One overload takes the ISelectionAdapter interface and
 * one takes the concrete SelectingItemsControlSelectionAdapter, and each returns a wrapper
 * exposing Cancel, Commit and SelectionChanged as observables. Each wrapper keeps its target in a
 * readonly field and builds a new FromEvent observable on every property read. The handler is
 * attached on subscription and removed on disposal. The two wrappers are separate classes with no
 * shared base.
 */
using Avalonia.Interactivity;
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls.Utils
{
    public static class EventExtensions
    {
        /// <summary>
        /// A value whose static type is the interface gets RxISelectionAdapterEvents even if it is
        /// the concrete adapter at run time. The second overload is chosen only when the static
        /// type is the concrete class.
        /// </summary>
        public static RxISelectionAdapterEvents Events(this ISelectionAdapter item)
        {
            return new RxISelectionAdapterEvents(item);
        }

        public static RxSelectingItemsControlSelectionAdapterEvents Events(this SelectingItemsControlSelectionAdapter item)
        {
            return new RxSelectingItemsControlSelectionAdapterEvents(item);
        }
    }

    public class RxISelectionAdapterEvents
    {
        private readonly ISelectionAdapter _data;

        public RxISelectionAdapterEvents(ISelectionAdapter data)
        {
            _data = data;
        }

        /// <summary>
        /// Cancel and Commit forward RoutedEventArgs but drop the sender, so observers that need
        /// the adapter must capture it themselves.
        /// </summary>
        public IObservable<RoutedEventArgs> Cancel { get => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Cancel += x, x => _data.Cancel -= x); }
        public IObservable<RoutedEventArgs> Commit { get => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Commit += x, x => _data.Commit -= x); }
        public IObservable<SelectionChangedEventArgs> SelectionChanged { get => Observable.FromEvent<EventHandler<SelectionChangedEventArgs>, SelectionChangedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.SelectionChanged += x, x => _data.SelectionChanged -= x); }
    }

    /// <summary>
    /// Mirrors RxISelectionAdapterEvents member for member, but subscribes to the events declared
    /// on the concrete adapter class instead of going through the interface.
    /// </summary>
    public class RxSelectingItemsControlSelectionAdapterEvents
    {
        private readonly SelectingItemsControlSelectionAdapter _data;

        public RxSelectingItemsControlSelectionAdapterEvents(SelectingItemsControlSelectionAdapter data)
        {
            _data = data;
        }

        public IObservable<RoutedEventArgs> Cancel { get => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Cancel += x, x => _data.Cancel -= x); }
        public IObservable<RoutedEventArgs> Commit { get => Observable.FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Commit += x, x => _data.Commit -= x); }
        public IObservable<SelectionChangedEventArgs> SelectionChanged { get => Observable.FromEvent<EventHandler<SelectionChangedEventArgs>, SelectionChangedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.SelectionChanged += x, x => _data.SelectionChanged -= x); }
    }
}
