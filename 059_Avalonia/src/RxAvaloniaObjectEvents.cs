/*
 * Base wrapper turning an AvaloniaObject's PropertyChanged event into an observable; the
 * application, styled-element, style, styles and theme wrappers derive from it to inherit that
 * stream.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;

namespace Avalonia
{
	public class RxAvaloniaObjectEvents
	{
		private readonly AvaloniaObject _data;
		
		public RxAvaloniaObjectEvents(AvaloniaObject data)
		{
			_data = data;
		}
		/// <summary>
		/// Emits one args object per change; filter on its Property to follow a single property.
		/// </summary>
		public IObservable<AvaloniaPropertyChangedEventArgs> PropertyChanged 
			=> Observable.FromEvent<EventHandler<AvaloniaPropertyChangedEventArgs>, AvaloniaPropertyChangedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.PropertyChanged += x,
				x => _data.PropertyChanged -= x
			);
	}
}
