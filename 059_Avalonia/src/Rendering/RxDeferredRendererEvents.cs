/*
 * Exposes a DeferredRenderer's SceneInvalidated event as an observable of its event args, with the
 * sender dropped.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Rendering;

namespace Avalonia.Rendering
{
	public class RxDeferredRendererEvents
	{
		private readonly DeferredRenderer _data;
		
		public RxDeferredRendererEvents(DeferredRenderer data)
		{
			_data = data;
		}
		/// <summary>
		/// The conversion lambda forwards only e, so a subscriber knows the source only through the
		/// renderer it wrapped.
		/// </summary>
		public IObservable<SceneInvalidatedEventArgs> SceneInvalidated 
			=> Observable.FromEvent<EventHandler<SceneInvalidatedEventArgs>, SceneInvalidatedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.SceneInvalidated += x,
				x => _data.SceneInvalidated -= x
			);
	}
}
