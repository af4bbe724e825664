/*
 * Exposes an ImmediateRenderer's SceneInvalidated event as an observable that emits only the event
 * args.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Rendering;

namespace Avalonia.Rendering
{
	public class RxImmediateRendererEvents
	{
		private readonly ImmediateRenderer _data;
		
		public RxImmediateRendererEvents(ImmediateRenderer data)
		{
			_data = data;
		}
		/// <summary>
		/// Disposing the subscription unhooks the handler, so the renderer's event no longer refers
		/// to the subscriber.
		/// </summary>
		public IObservable<SceneInvalidatedEventArgs> SceneInvalidated 
			=> Observable.FromEvent<EventHandler<SceneInvalidatedEventArgs>, SceneInvalidatedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.SceneInvalidated += x,
				x => _data.SceneInvalidated -= x
			);
	}
}
