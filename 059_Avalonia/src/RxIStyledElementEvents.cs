/*
 * Exposes only a StyledElement's Initialized event as an observable; it derives from nothing, so
 * PropertyChanged is not offered.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;

namespace Avalonia
{
	public class RxIStyledElementEvents
	{
		private readonly StyledElement _data;
		
		public RxIStyledElementEvents(StyledElement data)
		{
			_data = data;
		}
		/// <summary>
		/// The non-generic EventHandler is adapted so subscribers receive the EventArgs alone.
		/// </summary>
		public IObservable<EventArgs> Initialized 
			=> Observable.FromEvent<EventHandler, EventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.Initialized += x,
				x => _data.Initialized -= x
			);
	}
}
