/*
 * Extension methods turn primitive controls, popup hosts and scrollables into Rx wrapper objects
 * whose properties expose each event as an IObservable. Calling Events() on a target builds a new
 * wrapper around it. The wrapper keeps the target in a readonly field and passes it to its base
 * wrapper's constructor. Each property read builds an Observable.FromEvent sequence that adds a
 * handler when subscribed and removes it when the subscription is disposed. Only the event
 * arguments are pushed to observers; the sender is dropped.
 */
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Every overload allocates a new wrapper on each call and caches nothing, and none checks its
    /// argument for null. The overload is picked from the static type, so a control typed as its
    /// base class gets the base wrapper and lacks the derived events.
    /// </summary>
    public static class EventExtensions
    {
        public static RxCalendarButtonEvents Events(this CalendarButton item)
        {
            return new RxCalendarButtonEvents(item);
        }

        public static RxCalendarDayButtonEvents Events(this CalendarDayButton item)
        {
            return new RxCalendarDayButtonEvents(item);
        }

        public static RxDateTimePickerPanelEvents Events(this DateTimePickerPanel item)
        {
            return new RxDateTimePickerPanelEvents(item);
        }

        public static RxFlyoutBaseEvents Events(this FlyoutBase item)
        {
            return new RxFlyoutBaseEvents(item);
        }

        public static RxILogicalScrollableEvents Events(this ILogicalScrollable item)
        {
            return new RxILogicalScrollableEvents(item);
        }

        public static RxIPopupHostEvents Events(this IPopupHost item)
        {
            return new RxIPopupHostEvents(item);
        }

        public static RxPickerPresenterBaseEvents Events(this PickerPresenterBase item)
        {
            return new RxPickerPresenterBaseEvents(item);
        }

        public static RxPopupEvents Events(this Popup item)
        {
            return new RxPopupEvents(item);
        }

        public static RxScrollBarEvents Events(this ScrollBar item)
        {
            return new RxScrollBarEvents(item);
        }

        public static RxSelectingItemsControlEvents Events(this SelectingItemsControl item)
        {
            return new RxSelectingItemsControlEvents(item);
        }

        public static RxTemplatedControlEvents Events(this TemplatedControl item)
        {
            return new RxTemplatedControlEvents(item);
        }

        public static RxThumbEvents Events(this Thumb item)
        {
            return new RxThumbEvents(item);
        }

        public static RxToggleButtonEvents Events(this ToggleButton item)
        {
            return new RxToggleButtonEvents(item);
        }
    }

    /// <summary>
    /// The button is handed to the base wrapper and also kept here as a CalendarButton, so the two
    /// calendar events below sit beside the members inherited from RxButtonEvents.
    /// </summary>
    public class RxCalendarButtonEvents : RxButtonEvents
    {
        private readonly CalendarButton _data;

        public RxCalendarButtonEvents(CalendarButton data) : base(data)
        {
            _data = data;
        }

        /// <summary>
        /// Each read returns a new observable. Its handler calls the observer with the pointer args
        /// alone, and disposing the subscription runs the -= delegate to detach it. Two reads that
        /// are subscribed separately attach two handlers to the button.
        /// </summary>
        public IObservable<Avalonia.Input.PointerPressedEventArgs> CalendarLeftMouseButtonDown { get => Observable.FromEvent<EventHandler<Avalonia.Input.PointerPressedEventArgs>, Avalonia.Input.PointerPressedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.CalendarLeftMouseButtonDown += x, x => _data.CalendarLeftMouseButtonDown -= x); }
        public IObservable<Avalonia.Input.PointerReleasedEventArgs> CalendarLeftMouseButtonUp { get => Observable.FromEvent<EventHandler<Avalonia.Input.PointerReleasedEventArgs>, Avalonia.Input.PointerReleasedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.CalendarLeftMouseButtonUp += x, x => _data.CalendarLeftMouseButtonUp -= x); }
    }

    public class RxCalendarDayButtonEvents : RxButtonEvents
    {
        private readonly CalendarDayButton _data;

        public RxCalendarDayButtonEvents(CalendarDayButton data) : base(data)
        {
            _data = data;
        }

        /// <summary>
        /// Same pattern as the calendar button: press and release args are forwarded unchanged, and
        /// the handler lives only as long as the subscription.
        /// </summary>
        public IObservable<Avalonia.Input.PointerPressedEventArgs> CalendarDayButtonMouseDown { get => Observable.FromEvent<EventHandler<Avalonia.Input.PointerPressedEventArgs>, Avalonia.Input.PointerPressedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.CalendarDayButtonMouseDown += x, x => _data.CalendarDayButtonMouseDown -= x); }
        public IObservable<Avalonia.Input.PointerReleasedEventArgs> CalendarDayButtonMouseUp { get => Observable.FromEvent<EventHandler<Avalonia.Input.PointerReleasedEventArgs>, Avalonia.Input.PointerReleasedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.CalendarDayButtonMouseUp += x, x => _data.CalendarDayButtonMouseUp -= x); }
    }

    public class RxDateTimePickerPanelEvents : RxControlEvents
    {
        private readonly DateTimePickerPanel _data;

        public RxDateTimePickerPanelEvents(DateTimePickerPanel data) : base(data)
        {
            _data = data;
        }

        /// <summary>
        /// These events use the non-generic EventHandler, so observers get plain EventArgs with no
        /// scroll or selection data and must read the new state from the panel itself.
        /// </summary>
        public IObservable<EventArgs> ScrollInvalidated { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.ScrollInvalidated += x, x => _data.ScrollInvalidated -= x); }
        public IObservable<EventArgs> SelectionChanged { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.SelectionChanged += x, x => _data.SelectionChanged -= x); }
    }
}
