/*
 * Turns three element lifecycle events of an ItemsRepeater into observables that carry only the
 * event args. Nothing is attached to the repeater until a returned observable is subscribed, and
 * disposing the subscription detaches the handler. A property read that is never subscribed
 * therefore leaves no handler behind.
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
    using Avalonia.Interactivity;
    public class RxItemsRepeaterEvents : RxControlEvents
    {
        /// <summary>
        /// Kept alongside the base so the subscribe and unsubscribe lambdas can reach the
        /// repeater's own events.
        /// </summary>
        private readonly ItemsRepeater _data;
        public RxItemsRepeaterEvents(ItemsRepeater data) : base(data)
        {
            _data = data;
        }
        /// <summary>
        /// Reading this property twice gives two independent observables, and each one attaches its
        /// own handler when subscribed.
        /// </summary>
        public IObservable<ItemsRepeaterElementClearingEventArgs> ElementClearing => Observable
            . FromEvent<EventHandler<ItemsRepeaterElementClearingEventArgs>, ItemsRepeaterElementClearingEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.ElementClearing += x, x => _data.ElementClearing -= x);
        public IObservable<ItemsRepeaterElementIndexChangedEventArgs> ElementIndexChanged => Observable
            . FromEvent<EventHandler<ItemsRepeaterElementIndexChangedEventArgs>, ItemsRepeaterElementIndexChangedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.ElementIndexChanged += x, x => _data.ElementIndexChanged -= x);
        public IObservable<ItemsRepeaterElementPreparedEventArgs> ElementPrepared => Observable
            . FromEvent<EventHandler<ItemsRepeaterElementPreparedEventArgs>, ItemsRepeaterElementPreparedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.ElementPrepared += x, x => _data.ElementPrepared -= x);
    }
}
