/*
 * Exposes the tray icon's Clicked event as an observable of bare EventArgs; the sender is dropped,
 * so a subscriber that needs the icon must capture it.
 */
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls
{
    public class RxTrayIconEvents : RxAvaloniaObjectEvents
    {
        private readonly TrayIcon _data;

        public RxTrayIconEvents(TrayIcon data) : base(data)
        {
            _data = data;
        }

        public IObservable<EventArgs> Clicked { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Clicked += x, x => _data.Clicked -= x); }
    }
}
