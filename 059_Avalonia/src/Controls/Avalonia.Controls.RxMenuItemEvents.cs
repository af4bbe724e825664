/*
 * Wraps a MenuItem's click, pointer enter, pointer leave and submenu-opened events as observables
 * of routed event args, and hands the item to the base constructor as well. Each subscription
 * hooks the matching item event and unhooks it on dispose. Events raised before subscribing or
 * after disposal are not seen.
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
    using Avalonia.Input;
    public class RxMenuItemEvents : RxSelectingItemsControlEvents
    {
        private readonly MenuItem _data;
        public RxMenuItemEvents(MenuItem data) : base(data)
        {
            _data = data;
        }
        /// <summary>
        /// The conversion lambda turns each callback that Rx supplies into an EventHandler that
        /// discards the sender, so observers get only the args.
        /// </summary>
        public IObservable<RoutedEventArgs> Click => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Click += x, x => _data.Click -= x);
        /// <summary>
        /// Raised as an EventHandler of routed args, so the conversion lambda must match that
        /// delegate type exactly.
        /// </summary>
        public IObservable<RoutedEventArgs> PointerEnterItem => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.PointerEnteredItem += x, x => _data.PointerEnteredItem -= x);
        /// <summary>
        /// The property names differ from the item events they wrap: PointerLeaveItem listens to
        /// PointerExitedItem, just as PointerEnterItem listens to PointerEnteredItem.
        /// </summary>
        public IObservable<RoutedEventArgs> PointerLeaveItem => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.PointerExitedItem += x, x => _data.PointerExitedItem -= x);
        /// <summary>
        /// Like the others, this observable never completes on its own, so subscribers must dispose
        /// it to detach.
        /// </summary>
        public IObservable<RoutedEventArgs> SubmenuOpened => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.SubmenuOpened += x, x => _data.SubmenuOpened -= x);
    }
}
