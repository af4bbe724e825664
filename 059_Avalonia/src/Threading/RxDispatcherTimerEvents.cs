/*
 * Exposes a DispatcherTimer's Tick event as an observable of EventArgs.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Threading;

namespace Avalonia.Threading
{
	public class RxDispatcherTimerEvents
	{
		private readonly DispatcherTimer _data;
		
		public RxDispatcherTimerEvents(DispatcherTimer data)
		{
			_data = data;
		}
		/// <summary>
		/// Subscribing only attaches a handler and does not start the timer; disposing detaches the
		/// handler without stopping it.
		/// </summary>
		public IObservable<EventArgs> Tick 
			=> Observable.FromEvent<EventHandler, EventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.Tick += x,
				x => _data.Tick -= x
			);
	}
}
