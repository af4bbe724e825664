/*
 * Exposes the events of a concrete InputElement as Rx observable sequences, extending
 * RxLayoutableEvents, which receives the same element through the base constructor. Each property
 * getter creates a new sequence with Observable.FromEvent. A subscription adds a handler that
 * forwards only the event arguments, and disposing it removes that handler. The set overlaps with
 * the IInputElement wrapper but adds tap, double-tap, pointer-capture-lost and
 * text-input-method-client requests. The wrapper holds no state other than the element itself.
 * Sequences never complete by themselves, so observers must dispose their subscriptions to detach
 * from the element.
 */
namespace Avalonia.Input
{
    /// <summary>
    /// Inherits the observables defined by RxLayoutableEvents for the same element and adds
    /// input-specific ones here.
    /// </summary>
    public class RxInputElementEvents : Avalonia.Layout.RxLayoutableEvents
    {
        /// <summary>
        /// Kept typed as InputElement, separate from whatever the base stores, so the getters below
        /// can reach events that belong to InputElement.
        /// </summary>
        private readonly InputElement _data;
        /// <summary>
        /// The same instance goes to the base and to _data, so inherited and local observables
        /// always watch one element.
        /// </summary>
        public RxInputElementEvents(InputElement data) : base(data)
        {
            _data = data;
        }
		public System.IObservable<Avalonia.Interactivity.RoutedEventArgs> DoubleTapped {
			get 
			{
			// FromEvent's conversion lambda wraps Rx's Action into an EventHandler that ignores
			// the sender and invokes the action with e. The add and remove lambdas receive that
			// converted handler, so the delegate that is unsubscribed is the one that was
			// subscribed. For example, Tapped and DoubleTapped on one element give two unrelated
			// sequences, each with its own handler.
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >,Avalonia.Interactivity.RoutedEventArgs >(eventHandler =>new System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .DoubleTapped += x ,(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .DoubleTapped -= x );
			}
		}
		public System.IObservable<GotFocusEventArgs> GotFocus {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <GotFocusEventArgs >,GotFocusEventArgs >(eventHandler =>new System .EventHandler <GotFocusEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <GotFocusEventArgs > x ) => _data .GotFocus += x ,(System .EventHandler <GotFocusEventArgs > x ) => _data .GotFocus -= x );
			}
		}
		public System.IObservable<KeyEventArgs> KeyDown {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <KeyEventArgs >,KeyEventArgs >(eventHandler =>new System .EventHandler <KeyEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <KeyEventArgs > x ) => _data .KeyDown += x ,(System .EventHandler <KeyEventArgs > x ) => _data .KeyDown -= x );
			}
		}
		public System.IObservable<KeyEventArgs> KeyUp {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <KeyEventArgs >,KeyEventArgs >(eventHandler =>new System .EventHandler <KeyEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <KeyEventArgs > x ) => _data .KeyUp += x ,(System .EventHandler <KeyEventArgs > x ) => _data .KeyUp -= x );
			}
		}
		public System.IObservable<Avalonia.Interactivity.RoutedEventArgs> LostFocus {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >,Avalonia.Interactivity.RoutedEventArgs >(eventHandler =>new System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .LostFocus += x ,(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .LostFocus -= x );
			}
		}
		/// <summary>
		/// Yields PointerCaptureLostEventArgs each time the element loses pointer capture, for as
		/// long as a subscription is alive.
		/// </summary>
		public System.IObservable<PointerCaptureLostEventArgs> PointerCaptureLost {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerCaptureLostEventArgs >,PointerCaptureLostEventArgs >(eventHandler =>new System .EventHandler <PointerCaptureLostEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerCaptureLostEventArgs > x ) => _data .PointerCaptureLost += x ,(System .EventHandler <PointerCaptureLostEventArgs > x ) => _data .PointerCaptureLost -= x );
			}
		}
		public System.IObservable<PointerEventArgs> PointerEnter {
			get 
			{
			// Binds to PointerEntered even though the property is called PointerEnter; the two
			// names must stay paired.
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerEventArgs >,PointerEventArgs >(eventHandler =>new System .EventHandler <PointerEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerEventArgs > x ) => _data .PointerEntered += x ,(System .EventHandler <PointerEventArgs > x ) => _data .PointerEntered -= x );
			}
		}
		public System.IObservable<PointerEventArgs> PointerLeave {
			get 
			{
			// Binds to PointerExited under the property name PointerLeave.
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerEventArgs >,PointerEventArgs >(eventHandler =>new System .EventHandler <PointerEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerEventArgs > x ) => _data .PointerExited += x ,(System .EventHandler <PointerEventArgs > x ) => _data .PointerExited -= x );
			}
		}
		public System.IObservable<PointerEventArgs> PointerMoved {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerEventArgs >,PointerEventArgs >(eventHandler =>new System .EventHandler <PointerEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerEventArgs > x ) => _data .PointerMoved += x ,(System .EventHandler <PointerEventArgs > x ) => _data .PointerMoved -= x );
			}
		}
		public System.IObservable<PointerPressedEventArgs> PointerPressed {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerPressedEventArgs >,PointerPressedEventArgs >(eventHandler =>new System .EventHandler <PointerPressedEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerPressedEventArgs > x ) => _data .PointerPressed += x ,(System .EventHandler <PointerPressedEventArgs > x ) => _data .PointerPressed -= x );
			}
		}
		public System.IObservable<PointerReleasedEventArgs> PointerReleased {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerReleasedEventArgs >,PointerReleasedEventArgs >(eventHandler =>new System .EventHandler <PointerReleasedEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerReleasedEventArgs > x ) => _data .PointerReleased += x ,(System .EventHandler <PointerReleasedEventArgs > x ) => _data .PointerReleased -= x );
			}
		}
		public System.IObservable<PointerWheelEventArgs> PointerWheelChanged {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerWheelEventArgs >,PointerWheelEventArgs >(eventHandler =>new System .EventHandler <PointerWheelEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerWheelEventArgs > x ) => _data .PointerWheelChanged += x ,(System .EventHandler <PointerWheelEventArgs > x ) => _data .PointerWheelChanged -= x );
			}
		}
		public System.IObservable<Avalonia.Interactivity.RoutedEventArgs> Tapped {
			get 
			{
			// Tapped and DoubleTapped both deliver plain RoutedEventArgs, so an observer merging
			// them cannot tell which gesture fired from the value alone.
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >,Avalonia.Interactivity.RoutedEventArgs >(eventHandler =>new System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .Tapped += x ,(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .Tapped -= x );
			}
		}
		public System.IObservable<TextInputEventArgs> TextInput {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <TextInputEventArgs >,TextInputEventArgs >(eventHandler =>new System .EventHandler <TextInputEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <TextInputEventArgs > x ) => _data .TextInput += x ,(System .EventHandler <TextInputEventArgs > x ) => _data .TextInput -= x );
			}
		}
		public System.IObservable<Avalonia.Input.TextInput.TextInputMethodClientRequestedEventArgs> TextInputMethodClientRequested {
			get 
			{
			// Forwards TextInputMethodClientRequestedEventArgs from the element; the argument type
			// lives in the Avalonia.Input.TextInput namespace, hence the fully qualified names.
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <Avalonia.Input.TextInput.TextInputMethodClientRequestedEventArgs >,Avalonia.Input.TextInput.TextInputMethodClientRequestedEventArgs >(eventHandler =>new System .EventHandler <Avalonia.Input.TextInput.TextInputMethodClientRequestedEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <Avalonia.Input.TextInput.TextInputMethodClientRequestedEventArgs > x ) => _data .TextInputMethodClientRequested += x ,(System .EventHandler <Avalonia.Input.TextInput.TextInputMethodClientRequestedEventArgs > x ) => _data .TextInputMethodClientRequested -= x );
			}
		}
    }
}
