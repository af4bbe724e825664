/*
 * Wraps a NativeMenu's Opening, Closed and NeedsUpdate events as observables of EventArgs, and
 * passes the menu to the base constructor. Each property read creates a fresh observable whose
 * handler lives only as long as a subscription. Subscribing to two separate reads therefore puts
 * two handlers on the menu.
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
    using Avalonia;
    using Avalonia.Controls.Primitives;
    using Avalonia.Interactivity;
    public class RxNativeMenuEvents : RxAvaloniaObjectEvents
    {
        private readonly NativeMenu _data;
        public RxNativeMenuEvents(NativeMenu data) : base(data)
        {
            _data = data;
        }
        public IObservable<System.EventArgs> Closed => Observable
            . FromEvent<EventHandler<System.EventArgs>, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Closed += x, x => _data.Closed -= x);
        /// <summary>
        /// The args carry no data, so each notification only signals that the event fired; the
        /// sender menu is discarded.
        /// </summary>
        public IObservable<System.EventArgs> NeedsUpdate => Observable
            . FromEvent<EventHandler<System.EventArgs>, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.NeedsUpdate += x, x => _data.NeedsUpdate -= x);
        public IObservable<System.EventArgs> Opening => Observable
            . FromEvent<EventHandler<System.EventArgs>, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Opening += x, x => _data.Opening -= x);
    }
}
