/*
 * Standalone wrapper for a Visual's visual-tree attach and detach events; with no base class, it
 * offers no PropertyChanged or logical-tree streams, unlike RxVisualEvents.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.VisualTree;

namespace Avalonia.VisualTree
{
	public class RxIVisualEvents
	{
		private readonly Visual _data;
		
		public RxIVisualEvents(Visual data)
		{
			_data = data;
		}
		/// <summary>
		/// Emits the VisualTreeAttachmentEventArgs of each attach; the handler is added on
		/// subscribe and removed on dispose.
		/// </summary>
		public IObservable<Avalonia.VisualTreeAttachmentEventArgs> AttachedToVisualTree 
			=> Observable.FromEvent<EventHandler<Avalonia.VisualTreeAttachmentEventArgs>, Avalonia.VisualTreeAttachmentEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.AttachedToVisualTree += x,
				x => _data.AttachedToVisualTree -= x
			);
		/// <summary>
		/// Same pattern for detachment; nothing is replayed, so a subscription made after the
		/// visual leaves the tree misses that event.
		/// </summary>
		public IObservable<Avalonia.VisualTreeAttachmentEventArgs> DetachedFromVisualTree 
			=> Observable.FromEvent<EventHandler<Avalonia.VisualTreeAttachmentEventArgs>, Avalonia.VisualTreeAttachmentEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.DetachedFromVisualTree += x,
				x => _data.DetachedFromVisualTree -= x
			);
	}
}
