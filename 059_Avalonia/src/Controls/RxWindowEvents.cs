/*
 * Exposes the window's Closing event as an observable. The CancelEventArgs object reaches
 * observers unchanged, so they see the same instance the window raised.
 */
using Avalonia.Controls.Primitives;
using System;
using System.ComponentModel;
using System.Reactive.Linq;

namespace Avalonia.Controls
{
    public class RxWindowEvents : RxWindowBaseEvents
    {
        private readonly Window _data;

        public RxWindowEvents(Window data) : base(data)
        {
            _data = data;
        }

        public IObservable<CancelEventArgs> Closing { get => Observable.FromEvent<EventHandler<CancelEventArgs>, CancelEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Closing += x, x => _data.Closing -= x); }
    }
}
