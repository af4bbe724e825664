/*
 * Adds observables for window activation, deactivation and position changes on top of the
 * top-level wrapper, which already supplies Opened and Closed. RxWindowEvents in turn extends this
 * class.
 */
using Avalonia.Controls.Primitives;
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls
{
    public class RxWindowBaseEvents : RxTopLevelEvents
    {
        private readonly WindowBase _data;

        public RxWindowBaseEvents(WindowBase data) : base(data)
        {
            _data = data;
        }

        public IObservable<EventArgs> Activated { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Activated += x, x => _data.Activated -= x); }
        public IObservable<EventArgs> Deactivated { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Deactivated += x, x => _data.Deactivated -= x); }
        /// <summary>
        /// PixelPointEventArgs is forwarded as is, so subscribers read the new position from the
        /// args, since the sender is discarded.
        /// </summary>
        public IObservable<PixelPointEventArgs> PositionChanged { get => Observable.FromEvent<EventHandler<PixelPointEventArgs>, PixelPointEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.PositionChanged += x, x => _data.PositionChanged -= x); }
    }
}
