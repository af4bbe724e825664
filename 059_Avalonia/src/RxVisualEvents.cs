/*
 * Top of the wrapper chain: adds visual-tree attach and detach streams to everything
 * RxStyledElementEvents and RxAvaloniaObjectEvents provide for a Visual.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.VisualTree;

namespace Avalonia
{
	public class RxVisualEvents : RxStyledElementEvents
	{
		private readonly Visual _data;
		
		public RxVisualEvents(Visual data)
			: base(data)
		{
			_data = data;
		}
		/// <summary>
		/// Each subscriber hooks AttachedToVisualTree separately and is unhooked when its
		/// subscription is disposed.
		/// </summary>
		public IObservable<VisualTreeAttachmentEventArgs> AttachedToVisualTree 
			=> Observable.FromEvent<EventHandler<VisualTreeAttachmentEventArgs>, VisualTreeAttachmentEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.AttachedToVisualTree += x,
				x => _data.AttachedToVisualTree -= x
			);
		public IObservable<VisualTreeAttachmentEventArgs> DetachedFromVisualTree 
			=> Observable.FromEvent<EventHandler<VisualTreeAttachmentEventArgs>, VisualTreeAttachmentEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.DetachedFromVisualTree += x,
				x => _data.DetachedFromVisualTree -= x
			);
	}
}
