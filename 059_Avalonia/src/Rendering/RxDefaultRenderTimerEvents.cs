/*
 * Wraps a DefaultRenderTimer so its Tick event can be consumed as an observable of the TimeSpan
 * each tick carries.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Rendering;

namespace Avalonia.Rendering
{
	public class RxDefaultRenderTimerEvents
	{
		private readonly DefaultRenderTimer _data;
		
		public RxDefaultRenderTimerEvents(DefaultRenderTimer data)
		{
			_data = data;
		}
		/// <summary>
		/// Each read builds a new observable; a handler is attached to Tick on subscribe and
		/// removed when that subscription is disposed.
		/// </summary>
		public IObservable<System.TimeSpan> Tick 
			=> Observable.FromEvent<Action<System.TimeSpan>, System.TimeSpan>(
				eventHandler => (System.TimeSpan obj) => eventHandler(obj),
				x => _data.Tick += x,
				x => _data.Tick -= x
			);
	}
}
