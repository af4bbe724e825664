/*
 * Exposes a MenuBase's Opened and Closed events as observables of their routed event args, and
 * passes the menu on to the base constructor. Each property builds a new observable every time it
 * is read. The menu event gets a handler only when that observable is subscribed, and the handler
 * is removed when the subscription is disposed.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Reactive;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Controls.Generators;
namespace Avalonia.Controls
{
    using System;
    using System.Reactive.Linq;
    using Avalonia.Controls.Primitives;
    using Avalonia.Interactivity;
    public class RxMenuBaseEvents : RxSelectingItemsControlEvents
    {
        private readonly MenuBase _data;
        public RxMenuBaseEvents(MenuBase data) : base(data)
        {
            _data = data;
        }
        /// <summary>
        /// The sender is dropped, so subscribers see only the args.
        /// </summary>
        public IObservable<RoutedEventArgs> MenuClosed => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Closed += x, x => _data.Closed -= x);
        public IObservable<RoutedEventArgs> MenuOpened => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Opened += x, x => _data.Opened -= x);
    }
}
