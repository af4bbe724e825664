/*
 * Adds a StyledElement's logical-tree, data-context, initialization and resource events to the
 * PropertyChanged stream inherited from RxAvaloniaObjectEvents, and RxVisualEvents builds on it in
 * turn. Every property builds a new observable that hooks its event only while subscribed.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.LogicalTree;

namespace Avalonia
{
	public class RxStyledElementEvents : RxAvaloniaObjectEvents
	{
		/// <summary>
		/// A typed field is needed because the base keeps the element as a private AvaloniaObject,
		/// which has none of these events.
		/// </summary>
		private readonly StyledElement _data;
		
		public RxStyledElementEvents(StyledElement data)
			: base(data)
		{
			_data = data;
		}
		/// <summary>
		/// Emits on each attach to the logical tree; DetachedFromLogicalTree gives the matching
		/// end, so per-attachment work can be bounded by the two.
		/// </summary>
		public IObservable<LogicalTreeAttachmentEventArgs> AttachedToLogicalTree 
			=> Observable.FromEvent<EventHandler<LogicalTreeAttachmentEventArgs>, LogicalTreeAttachmentEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.AttachedToLogicalTree += x,
				x => _data.AttachedToLogicalTree -= x
			);
		/// <summary>
		/// EventHandler is non-generic, so the stream carries plain EventArgs; read the element's
		/// DataContext to get the new value.
		/// </summary>
		public IObservable<EventArgs> DataContextChanged 
			=> Observable.FromEvent<EventHandler, EventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.DataContextChanged += x,
				x => _data.DataContextChanged -= x
			);
		public IObservable<LogicalTreeAttachmentEventArgs> DetachedFromLogicalTree 
			=> Observable.FromEvent<EventHandler<LogicalTreeAttachmentEventArgs>, LogicalTreeAttachmentEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.DetachedFromLogicalTree += x,
				x => _data.DetachedFromLogicalTree -= x
			);
		public IObservable<EventArgs> Initialized 
			=> Observable.FromEvent<EventHandler, EventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.Initialized += x,
				x => _data.Initialized -= x
			);
		public IObservable<ResourcesChangedEventArgs> ResourcesChanged 
			=> Observable.FromEvent<EventHandler<ResourcesChangedEventArgs>, ResourcesChangedEventArgs>(
				eventHandler => (sender, e) => eventHandler(e),
				x => _data.ResourcesChanged += x,
				x => _data.ResourcesChanged -= x
			);
	}
}
