/*
 * Turns a SplitView's four pane events (opening, opened, closing and closed) into observables of
 * their args, and passes the view to the base constructor. Each observable hooks its event only
 * while subscribed. Closing carries cancellable routed args, while the other three carry plain
 * EventArgs.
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
    public class RxSplitViewEvents : RxTemplatedControlEvents
    {
        private readonly SplitView _data;
        public RxSplitViewEvents(SplitView data) : base(data)
        {
            _data = data;
        }
        public IObservable<System.EventArgs> PaneClosed => Observable
            . FromEvent<EventHandler<System.EventArgs>, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.PaneClosed += x, x => _data.PaneClosed -= x);
        /// <summary>
        /// The CancelRoutedEventArgs instance reaches observers unchanged and synchronously within
        /// the event raise, so an observer can mark it cancelled before the view's raise returns.
        /// </summary>
        public IObservable<Avalonia.Interactivity.CancelRoutedEventArgs> PaneClosing => Observable
            . FromEvent<EventHandler<Avalonia.Interactivity.CancelRoutedEventArgs>, Avalonia.Interactivity.CancelRoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.PaneClosing += x, x => _data.PaneClosing -= x);
        public IObservable<System.EventArgs> PaneOpened => Observable
            . FromEvent<EventHandler<System.EventArgs>, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.PaneOpened += x, x => _data.PaneOpened -= x);
        /// <summary>
        /// This is named Opening but wraps a plain EventArgs event, so unlike PaneClosing it gives
        /// observers nothing to cancel.
        /// </summary>
        public IObservable<System.EventArgs> PaneOpening => Observable
            . FromEvent<EventHandler<System.EventArgs>, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.PaneOpening += x, x => _data.PaneOpening -= x);
    }
}
