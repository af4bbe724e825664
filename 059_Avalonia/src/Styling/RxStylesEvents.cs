/*
 * Wraps a Styles collection, adding its OwnerChanged event as an observable of EventArgs to the
 * inherited PropertyChanged stream.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Styling;

namespace Avalonia.Styling
{
	public class RxStylesEvents : RxAvaloniaObjectEvents
	{
		private readonly Styles _data;
		
		public RxStylesEvents(Styles data)
			: base(data)
		{
			_data = data;
		}
		/// <summary>
		/// The sender is dropped; only the EventArgs reaches subscribers, and disposing removes the
		/// handler.
		/// </summary>
		public IObservable<EventArgs> OwnerChanged 
			=> Observable.FromEvent<EventHandler, EventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.OwnerChanged += x,
				x => _data.OwnerChanged -= x
			);
	}
}
