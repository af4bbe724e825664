/*
 * Wraps a FluentTheme so its OwnerChanged event, plus PropertyChanged from the base wrapper, can
 * be observed.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Themes.Fluent;

namespace Avalonia.Themes.Fluent
{
	public class RxFluentThemeEvents : RxAvaloniaObjectEvents
	{
		/// <summary>
		/// A typed field is kept because the base stores the theme only as a private
		/// AvaloniaObject.
		/// </summary>
		private readonly FluentTheme _data;
		
		public RxFluentThemeEvents(FluentTheme data)
			: base(data)
		{
			_data = data;
		}
		public IObservable<EventArgs> OwnerChanged 
			=> Observable.FromEvent<EventHandler, EventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.OwnerChanged += x,
				x => _data.OwnerChanged -= x
			);
	}
}
