/*
 * Extends the AvaloniaObject wrapper with an Application's events, so one wrapper yields
 * PropertyChanged, ResourcesChanged and UrlsOpened as observables.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;

namespace Avalonia
{
	public class RxApplicationEvents : RxAvaloniaObjectEvents
	{
		/// <summary>
		/// A typed field is needed because the base keeps the object only as a private
		/// AvaloniaObject, which lacks these events.
		/// </summary>
		private readonly Application _data;
		
		public RxApplicationEvents(Application data)
			: base(data)
		{
			_data = data;
		}
		public IObservable<ResourcesChangedEventArgs> ResourcesChanged 
			=> Observable.FromEvent<EventHandler<ResourcesChangedEventArgs>, ResourcesChangedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.ResourcesChanged += x,
				x => _data.ResourcesChanged -= x
			);
		/// <summary>
		/// Emits the UrlOpenedEventArgs of each raise; subscribing adds a handler to UrlsOpened.
		/// </summary>
		public IObservable<UrlOpenedEventArgs> UrlsOpened 
			=> Observable.FromEvent<EventHandler<UrlOpenedEventArgs>, UrlOpenedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.UrlsOpened += x,
				x => _data.UrlsOpened -= x
			);
	}
}
