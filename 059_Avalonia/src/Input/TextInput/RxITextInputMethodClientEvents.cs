/*
 * Exposes three plain EventHandler events of a TextInputMethodClient as observables of
 * System.EventArgs. Each getter creates a new FromEvent sequence that attaches a handler on
 * subscribe and removes it on dispose. Because these events use the non-generic EventHandler,
 * observers get only the base EventArgs and must query the client itself for its current state.
 */
namespace Avalonia.Input.TextInput
{
    public class RxITextInputMethodClientEvents
    {
        private readonly TextInputMethodClient _data;
        public RxITextInputMethodClientEvents(TextInputMethodClient data)
        {
            _data = data;
        }
		public System.IObservable<System.EventArgs> CursorRectangleChanged {
			get 
			{
			// The non-generic EventHandler overload is used here. The wrapper discards the sender,
			// so the client that raised the change is reachable only through the captured _data.
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler ,System .EventArgs >(eventHandler =>new System .EventHandler ((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler x ) => _data .CursorRectangleChanged += x ,(System .EventHandler x ) => _data .CursorRectangleChanged -= x );
			}
		}
		public System.IObservable<System.EventArgs> SurroundingTextChanged {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler ,System .EventArgs >(eventHandler =>new System .EventHandler ((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler x ) => _data .SurroundingTextChanged += x ,(System .EventHandler x ) => _data .SurroundingTextChanged -= x );
			}
		}
		public System.IObservable<System.EventArgs> TextViewVisualChanged {
			get 
			{
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler ,System .EventArgs >(eventHandler =>new System .EventHandler ((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler x ) => _data .TextViewVisualChanged += x ,(System .EventHandler x ) => _data .TextViewVisualChanged -= x );
			}
		}
    }
}
