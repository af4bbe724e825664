/*
 * Exposes the MenuClosed event of an IMainMenu as an observable of RoutedEventArgs.
 */
namespace Avalonia.Input
{
    public class RxIMainMenuEvents
    {
        private readonly IMainMenu _data;
        public RxIMainMenuEvents(IMainMenu data)
        {
            _data = data;
        }
		public System.IObservable<Avalonia.Interactivity.RoutedEventArgs> MenuClosed {
			get 
			{
			// Subscribing attaches a handler to MenuClosed and disposing removes it; the sender is
			// dropped.
			return System .Reactive .Linq .Observable .FromEvent <System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >,Avalonia.Interactivity.RoutedEventArgs >(eventHandler =>new System .EventHandler <Avalonia.Interactivity.RoutedEventArgs >((sender ,e )=>{ eventHandler .Invoke (e ); }),(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .MenuClosed += x ,(System .EventHandler <Avalonia.Interactivity.RoutedEventArgs > x ) => _data .MenuClosed -= x );
			}
		}
    }
}
