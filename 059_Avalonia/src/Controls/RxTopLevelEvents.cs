/*
 * Wraps a TopLevel so its Opened and Closed events can be used as Rx sequences. Each property read
 * builds a new FromEvent observable that attaches its handler on subscribe, detaches on dispose,
 * and forwards only the EventArgs.
 */
using Avalonia.Controls.Primitives;
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls
{
    public class RxTopLevelEvents : Primitives.RxTemplatedControlEvents
    {
        private readonly TopLevel _data;

        public RxTopLevelEvents(TopLevel data) : base(data)
        {
            _data = data;
        }

        public IObservable<EventArgs> Closed { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Closed += x, x => _data.Closed -= x); }
        public IObservable<EventArgs> Opened { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.Opened += x, x => _data.Opened -= x); }
    }
}
