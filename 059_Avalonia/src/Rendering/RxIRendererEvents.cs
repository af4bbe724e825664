/*
 * Turns the SceneInvalidated event of any IRenderer into an observable of
 * SceneInvalidatedEventArgs.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Rendering;

namespace Avalonia.Rendering
{
	public class RxIRendererEvents
	{
		private readonly IRenderer _data;
		
		public RxIRendererEvents(IRenderer data)
		{
			_data = data;
		}
		/// <summary>
		/// Subscribing adds a handler to the wrapped renderer and disposing removes it; every
		/// property read builds a new observable.
		/// </summary>
		public IObservable<SceneInvalidatedEventArgs> SceneInvalidated 
			=> Observable.FromEvent<EventHandler<SceneInvalidatedEventArgs>, SceneInvalidatedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.SceneInvalidated += x,
				x => _data.SceneInvalidated -= x
			);
	}
}
