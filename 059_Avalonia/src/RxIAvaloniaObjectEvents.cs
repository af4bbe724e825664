/*
 * Standalone wrapper, outside the RxAvaloniaObjectEvents hierarchy, exposing an AvaloniaObject's
 * PropertyChanged as an observable of its event args.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;

namespace Avalonia
{
	public class RxIAvaloniaObjectEvents
	{
		private readonly AvaloniaObject _data;
		
		public RxIAvaloniaObjectEvents(AvaloniaObject data)
		{
			_data = data;
		}
		/// <summary>
		/// Each subscription attaches its own handler to PropertyChanged and removes it on dispose.
		/// </summary>
		public IObservable<AvaloniaPropertyChangedEventArgs> PropertyChanged 
			=> Observable.FromEvent<EventHandler<AvaloniaPropertyChangedEventArgs>, AvaloniaPropertyChangedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.PropertyChanged += x,
				x => _data.PropertyChanged -= x
			);
	}
}
