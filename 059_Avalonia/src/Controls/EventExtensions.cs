/*
 * Exposes the CLR events of Avalonia controls and resource types as Rx observables. Each Events
 * overload wraps the given object in a matching Rx...Events class, which stores the object and
 * builds one observable per event property with Observable.FromEvent. No handler is attached to
 * the object until someone subscribes: subscribing adds a handler to the underlying event, and
 * disposing the subscription removes it. Most wrappers also pass the object to a base wrapper, so
 * events declared on base types are reachable from the same instance. Every handler drops the
 * sender and pushes only the event arguments.
 */
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.VisualTree;
using System.Reactive;
using System.Reactive.Linq;
namespace Avalonia.Controls
{
    /// <summary>
    /// The overload is chosen by the compile-time type of the receiver. A variable typed Button
    /// yields RxButtonEvents, while the same button typed as Control yields RxControlEvents, which
    /// exposes only that wrapper's events and those of its bases. Each call allocates a new
    /// wrapper. A wrapper holds no subscriptions itself, so discarding one detaches nothing and
    /// leaks nothing.
    /// </summary>
    public static class EventExtensions
    {

        public static RxAutoCompleteBoxEvents Events(this AutoCompleteBox item) => new RxAutoCompleteBoxEvents(item);

        public static RxButtonEvents Events(this Button item) => new RxButtonEvents(item);

        public static RxCalendarEvents Events(this Calendar item) => new RxCalendarEvents(item);

        public static RxCalendarDatePickerEvents Events(this CalendarDatePicker item) => new RxCalendarDatePickerEvents(item);

        public static RxControlEvents Events(this Control item) => new RxControlEvents(item);

        public static RxDatePickerEvents Events(this DatePicker item) => new RxDatePickerEvents(item);

        /// <summary>
        /// The IResourceHost wrapper has no base wrapper, so ResourcesChanged is the only event
        /// reachable through this overload.
        /// </summary>
        public static RxIResourceHostEvents Events(this IResourceHost item) => new RxIResourceHostEvents(item);

        /// <summary>
        /// This overload likewise reaches only OwnerChanged, because its wrapper has no base
        /// wrapper.
        /// </summary>
        public static RxIResourceProviderEvents Events(this IResourceProvider item) => new RxIResourceProviderEvents(item);

        public static RxItemsRepeaterEvents Events(this ItemsRepeater item) => new RxItemsRepeaterEvents(item);

        public static RxMenuBaseEvents Events(this MenuBase item) => new RxMenuBaseEvents(item);

        public static RxMenuItemEvents Events(this MenuItem item) => new RxMenuItemEvents(item);

        public static RxNativeMenuEvents Events(this NativeMenu item) => new RxNativeMenuEvents(item);

        public static RxNativeMenuItemEvents Events(this NativeMenuItem item) => new RxNativeMenuItemEvents(item);

        public static RxNumericUpDownEvents Events(this NumericUpDown item) => new RxNumericUpDownEvents(item);

        public static RxRecyclingElementFactoryEvents Events(this RecyclingElementFactory item) => new RxRecyclingElementFactoryEvents(item);

        public static RxResourceDictionaryEvents Events(this ResourceDictionary item) => new RxResourceDictionaryEvents(item);

        public static RxScrollViewerEvents Events(this ScrollViewer item) => new RxScrollViewerEvents(item);

        public static RxSpinnerEvents Events(this Spinner item) => new RxSpinnerEvents(item);

        public static RxSplitViewEvents Events(this SplitView item) => new RxSplitViewEvents(item);

        public static RxTextBoxEvents Events(this TextBox item) => new RxTextBoxEvents(item);

        public static RxTimePickerEvents Events(this TimePicker item) => new RxTimePickerEvents(item);

        /// <summary>
        /// For a variable typed Window, the Window overload below is the better match, so this
        /// overload applies only when the static type is TopLevel.
        /// </summary>
        public static RxTopLevelEvents Events(this TopLevel item) => new RxTopLevelEvents(item);

        public static RxTrayIconEvents Events(this TrayIcon item) => new RxTrayIconEvents(item);

        public static RxTreeViewEvents Events(this TreeView item) => new RxTreeViewEvents(item);

        public static RxWindowEvents Events(this Window item) => new RxWindowEvents(item);

        /// <summary>
        /// A variable typed Window picks the Window overload, not this one, so WindowBase is
        /// reached only through a WindowBase-typed reference.
        /// </summary>
        public static RxWindowBaseEvents Events(this WindowBase item) => new RxWindowBaseEvents(item);

    }

    /// <summary>
    /// The AutoCompleteBox is passed both to the base wrapper, which serves the templated-control
    /// events, and to this class's own field, which serves the events declared below.
    /// </summary>
    public class RxAutoCompleteBoxEvents : Avalonia.Controls.Primitives.RxTemplatedControlEvents
    {
        /// <summary>
        /// This field keeps a reference to the control for as long as the wrapper lives. Every add
        /// and remove lambda below reads it when a subscription starts or ends.
        /// </summary>
        private readonly Avalonia.Controls.AutoCompleteBox _data;

        public RxAutoCompleteBoxEvents(Avalonia.Controls.AutoCompleteBox data) : base(data) => _data = data;

        /// <summary>
        /// Each read of this property builds a fresh observable, so subscriptions taken from
        /// separate reads attach separate handlers to DropDownClosed. The conversion lambda turns
        /// Rx's Action&lt;EventArgs&gt; into an EventHandler by ignoring the sender.
        /// </summary>
        public System.IObservable<System.EventArgs> DropDownClosed =>
            Observable.FromEvent<System.EventHandler, System.EventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.DropDownClosed += x,
                x => _data.DropDownClosed -= x);

        /// <summary>
        /// The handler passes on the same CancelEventArgs object the control raised, so a
        /// subscriber sees that object and can set its Cancel property.
        /// </summary>
        public System.IObservable<System.ComponentModel.CancelEventArgs> DropDownClosing =>
            Observable.FromEvent<System.EventHandler<System.ComponentModel.CancelEventArgs>, System.ComponentModel.CancelEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.DropDownClosing += x,
                x => _data.DropDownClosing -= x);

        public System.IObservable<System.EventArgs> DropDownOpened =>
            Observable.FromEvent<System.EventHandler, System.EventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.DropDownOpened += x,
                x => _data.DropDownOpened -= x);

        /// <summary>
        /// As with DropDownClosing, subscribers receive the control's own CancelEventArgs instance
        /// rather than a copy made by this wrapper.
        /// </summary>
        public System.IObservable<System.ComponentModel.CancelEventArgs> DropDownOpening =>
            Observable.FromEvent<System.EventHandler<System.ComponentModel.CancelEventArgs>, System.ComponentModel.CancelEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.DropDownOpening += x,
                x => _data.DropDownOpening -= x);

        /// <summary>
        /// Completion notifications arrive as PopulatedEventArgs only. A subscriber that also needs
        /// the control must capture it itself, because the sender is discarded.
        /// </summary>
        public System.IObservable<Avalonia.Controls.PopulatedEventArgs> Populated =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.PopulatedEventArgs>, Avalonia.Controls.PopulatedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.Populated += x,
                x => _data.Populated -= x);

        public System.IObservable<Avalonia.Controls.PopulatingEventArgs> Populating =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.PopulatingEventArgs>, Avalonia.Controls.PopulatingEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.Populating += x,
                x => _data.Populating -= x);

        /// <summary>
        /// Disposing a subscription runs the remove lambda, which detaches the handler. A
        /// subscription that is never disposed keeps its handler on the control.
        /// </summary>
        public System.IObservable<Avalonia.Controls.SelectionChangedEventArgs> SelectionChanged =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.SelectionChangedEventArgs>, Avalonia.Controls.SelectionChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.SelectionChanged += x,
                x => _data.SelectionChanged -= x);

        public System.IObservable<Avalonia.Controls.TextChangedEventArgs> TextChanged =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.TextChangedEventArgs>, Avalonia.Controls.TextChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.TextChanged += x,
                x => _data.TextChanged -= x);

    }

    public class RxButtonEvents : Avalonia.Controls.Primitives.RxTemplatedControlEvents
    {
        private readonly Avalonia.Controls.Button _data;

        public RxButtonEvents(Avalonia.Controls.Button data) : base(data) => _data = data;

        /// <summary>
        /// Subscribers receive only the RoutedEventArgs. When several buttons share one handler,
        /// the button has to be captured in the subscribing code, because the sender is dropped
        /// here.
        /// </summary>
        public System.IObservable<Avalonia.Interactivity.RoutedEventArgs> Click =>
            Observable.FromEvent<System.EventHandler<Avalonia.Interactivity.RoutedEventArgs>, Avalonia.Interactivity.RoutedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.Click += x,
                x => _data.Click -= x);

    }

    public class RxCalendarEvents : Avalonia.Controls.Primitives.RxTemplatedControlEvents
    {
        private readonly Avalonia.Controls.Calendar _data;

        public RxCalendarEvents(Avalonia.Controls.Calendar data) : base(data) => _data = data;

        /// <summary>
        /// Calendar's three events below follow the same pattern: the handler is attached per
        /// subscription, and the arguments are forwarded unchanged.
        /// </summary>
        public System.IObservable<Avalonia.Controls.CalendarDateChangedEventArgs> DisplayDateChanged =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.CalendarDateChangedEventArgs>, Avalonia.Controls.CalendarDateChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.DisplayDateChanged += x,
                x => _data.DisplayDateChanged -= x);

        public System.IObservable<Avalonia.Controls.CalendarModeChangedEventArgs> DisplayModeChanged =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.CalendarModeChangedEventArgs>, Avalonia.Controls.CalendarModeChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.DisplayModeChanged += x,
                x => _data.DisplayModeChanged -= x);

        /// <summary>
        /// SelectedDatesChanged is delivered as general SelectionChangedEventArgs, the same
        /// argument type as AutoCompleteBox.SelectionChanged.
        /// </summary>
        public System.IObservable<Avalonia.Controls.SelectionChangedEventArgs> SelectedDatesChanged =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.SelectionChangedEventArgs>, Avalonia.Controls.SelectionChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.SelectedDatesChanged += x,
                x => _data.SelectedDatesChanged -= x);

    }

    public class RxCalendarDatePickerEvents : Avalonia.Controls.Primitives.RxTemplatedControlEvents
    {
        private readonly Avalonia.Controls.CalendarDatePicker _data;

        public RxCalendarDatePickerEvents(Avalonia.Controls.CalendarDatePicker data) : base(data) => _data = data;

        public System.IObservable<System.EventArgs> CalendarClosed =>
            Observable.FromEvent<System.EventHandler, System.EventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.CalendarClosed += x,
                x => _data.CalendarClosed -= x);

        public System.IObservable<System.EventArgs> CalendarOpened =>
            Observable.FromEvent<System.EventHandler, System.EventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.CalendarOpened += x,
                x => _data.CalendarOpened -= x);

        /// <summary>
        /// Validation failures arrive through this stream with their
        /// CalendarDatePickerDateValidationErrorEventArgs. Nothing here filters or handles them, so
        /// only subscribers decide what happens.
        /// </summary>
        public System.IObservable<Avalonia.Controls.CalendarDatePickerDateValidationErrorEventArgs> DateValidationError =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.CalendarDatePickerDateValidationErrorEventArgs>, Avalonia.Controls.CalendarDatePickerDateValidationErrorEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.DateValidationError += x,
                x => _data.DateValidationError -= x);

        /// <summary>
        /// CalendarDatePicker reports date changes with SelectionChangedEventArgs, whereas
        /// DatePicker below uses DatePickerSelectedValueChangedEventArgs. Subscribers must
        /// therefore match the wrapper they obtained.
        /// </summary>
        public System.IObservable<Avalonia.Controls.SelectionChangedEventArgs> SelectedDateChanged =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.SelectionChangedEventArgs>, Avalonia.Controls.SelectionChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.SelectedDateChanged += x,
                x => _data.SelectedDateChanged -= x);
    }

    /// <summary>
    /// This wrapper derives from the input element wrapper rather than the templated-control
    /// wrapper, so Control-typed receivers get input events plus ContextRequested.
    /// </summary>
    public class RxControlEvents : Avalonia.Input.RxInputElementEvents
    {
        private readonly Avalonia.Controls.Control _data;

        public RxControlEvents(Avalonia.Controls.Control data) : base(data) => _data = data;

        /// <summary>
        /// The handler is added when a subscription starts and removed when it is disposed. Nothing
        /// is left attached after every subscriber has gone.
        /// </summary>
        public System.IObservable<Avalonia.Controls.ContextRequestedEventArgs> ContextRequested =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.ContextRequestedEventArgs>, Avalonia.Controls.ContextRequestedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.ContextRequested += x,
                x => _data.ContextRequested -= x);

    }

    public class RxDatePickerEvents : Avalonia.Controls.Primitives.RxTemplatedControlEvents
    {
        private readonly Avalonia.Controls.DatePicker _data;

        public RxDatePickerEvents(Avalonia.Controls.DatePicker data) : base(data) => _data = data;

        /// <summary>
        /// The argument type here differs from CalendarDatePicker's SelectedDateChanged, although
        /// both events share the same name.
        /// </summary>
        public System.IObservable<Avalonia.Controls.DatePickerSelectedValueChangedEventArgs> SelectedDateChanged =>
            Observable.FromEvent<System.EventHandler<Avalonia.Controls.DatePickerSelectedValueChangedEventArgs>, Avalonia.Controls.DatePickerSelectedValueChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.SelectedDateChanged += x,
                x => _data.SelectedDateChanged -= x);

    }

    /// <summary>
    /// This wrapper has no base wrapper and depends only on the IResourceHost interface, so it
    /// works with any implementation.
    /// </summary>
    public class RxIResourceHostEvents
    {
        private readonly Avalonia.Controls.IResourceHost _data;

        /// <summary>
        /// The constructor does not check for null. A null host fails only later, when a
        /// subscription runs the add lambda and dereferences _data.
        /// </summary>
        public RxIResourceHostEvents(Avalonia.Controls.IResourceHost data) =>
            _data = data;

        /// <summary>
        /// Changes to resources are forwarded as ResourcesChangedEventArgs with the sender removed,
        /// exactly as for the control events above.
        /// </summary>
        public System.IObservable<ResourcesChangedEventArgs> ResourcesChanged =>
            Observable.FromEvent<System.EventHandler<ResourcesChangedEventArgs>, ResourcesChangedEventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.ResourcesChanged += x,
                x => _data.ResourcesChanged -= x);

    }

    public class RxIResourceProviderEvents
    {
        private readonly Avalonia.Controls.IResourceProvider _data;

        /// <summary>
        /// As with the host wrapper, a null provider is accepted here and fails only when a
        /// subscription attaches its handler.
        /// </summary>
        public RxIResourceProviderEvents(Avalonia.Controls.IResourceProvider data) =>
            _data = data;

        /// <summary>
        /// OwnerChanged carries plain EventArgs, so the stream signals only that the owner changed.
        /// The new owner has to be read from the provider itself.
        /// </summary>
        public System.IObservable<System.EventArgs> OwnerChanged =>
            Observable.FromEvent<System.EventHandler, System.EventArgs>(
                eventHandler => (sender, e) => eventHandler(e),
                x => _data.OwnerChanged += x,
                x => _data.OwnerChanged -= x);

    }
}
