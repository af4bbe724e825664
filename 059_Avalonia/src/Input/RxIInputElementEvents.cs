/*
 * Turns the events of an IInputElement into Rx observable sequences, one property per event, each
 * typed by that event's argument class. Every getter builds a fresh sequence with
 * Observable.FromEvent. Subscribing adds a handler to the wrapped element, and disposing the
 * subscription removes it again. No handler stays attached between subscriptions, and the wrapper
 * keeps no state beyond the element it was given. Observers receive only the event arguments. Each
 * sequence never completes or faults by itself; it ends only when its subscription is disposed.
 */
namespace Avalonia.Input
{
    public class RxIInputElementEvents
    {
        /// <summary>
        /// Element whose events every property below subscribes to; it is fixed at construction and
        /// read again on each subscribe and unsubscribe.
        /// </summary>
        private readonly IInputElement _data;
        public RxIInputElementEvents(IInputElement data)
        {
            _data = data;
        }
		/// <summary>
		/// Each read of this property returns a new observable, so two reads give two independent
		/// sequences, and each subscription attaches its own handler.
		/// </summary>
		public System.IObservable<GotFocusEventArgs> GotFocus {
			get 
			{
			// The first lambda adapts Rx's callback into an EventHandler that drops the sender and
			// forwards only e. The second and third lambdas add and remove that exact handler
			// instance, so disposal detaches what was attached. For example, two Subscribe calls
			// on one returned sequence and one Dispose leave the other observer still receiving
			// GotFocus.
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
		/// The property is named PointerEnter but the handler is attached to the element's
		/// PointerEntered event, so renaming either side must keep this pairing.
		/// </summary>
		public System.IObservable<PointerEventArgs> PointerEnter {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <PointerEventArgs >,PointerEventArgs >(eventHandler =>new System .EventHandler <PointerEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <PointerEventArgs > x ) => _data .PointerEntered += x ,(System .EventHandler <PointerEventArgs > x ) => _data .PointerEntered -= x );
			}
		}
		/// <summary>
		/// PointerLeave is wired to the element's PointerExited event, not to an event named
		/// PointerLeave.
		/// </summary>
		public System.IObservable<PointerEventArgs> PointerLeave {
			get 
			{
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
		/// <summary>
		/// Text input arrives as TextInputEventArgs with the sender removed, so an observer that
		/// needs the source must read it from the arguments.
		/// </summary>
		public System.IObservable<TextInputEventArgs> TextInput {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <TextInputEventArgs >,TextInputEventArgs >(eventHandler =>new System .EventHandler <TextInputEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <TextInputEventArgs > x ) => _data .TextInput += x ,(System .EventHandler <TextInputEventArgs > x ) => _data .TextInput -= x );
			}
		}
    }
}
