/*
 * Attached boolean property on ItemsRepeater that, when it changes to true, starts a workaround:
 * each LayoutUpdated is combined with the latest EffectiveViewportChanged value, and while that
 * viewport is still empty the repeater is given one built from the nearest IScrollable ancestor's
 * offset and viewport size. All subscriptions share one CompositeDisposable, disposed once a
 * non-empty viewport arrives or the repeater leaves the logical tree.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using ReactiveUI;
using Avalonia.Controls.Primitives;
using System.Reactive.Disposables;
using Avalonia.Layout;
using System.Reactive;

namespace Pelberia.Controls
{
	public class ItemsRepeaterHelper
	{
		public static readonly AttachedProperty<bool> HackFixEffectiveViewportProblemProperty =
			AvaloniaProperty.RegisterAttached<ItemsRepeaterHelper, ItemsRepeater, bool>("HackFixEffectiveViewportProblem", false);

		static ItemsRepeaterHelper()
		{
			//avalonia for some reason observable EffectiveViewportChanged parameter is buggy when UseLayoutRounding is set
			//so we observe LayoutUpdated and force the viewport while it stays empty

			HackFixEffectiveViewportProblemProperty.Changed.AddClassHandler<ItemsRepeater>((s, e) => { if (e.NewValue is true) HackFixEffectiveViewportProblem(s); });
		}

		public static void SetHackFixEffectiveViewportProblem(ItemsRepeater repeater, bool value)
		{
			repeater.SetValue(HackFixEffectiveViewportProblemProperty, value);
		}

		private static void HackFixEffectiveViewportProblem(ItemsRepeater repeater)
		{
			var eventObservable = repeater.Events();

			CompositeDisposable cd = new CompositeDisposable();

			// StartWithDefault makes the viewport side emit an empty Rect at once, so
			// CombineLatest can fire on the first LayoutUpdated before any viewport event.
			eventObservable.LayoutUpdated
					 .CombineLatest(eventObservable.EffectiveViewportChanged.Select(v => v.EffectiveViewport).StartWithDefault(),
							(b, vp) =>
							{
								return (repeater, vp);
							})
					 .Where(v => v.Item1.IsArrangeValid && v.Item1.Bounds != default)
					 .Subscribe(v =>
					 {
						 // An empty viewport means none is usable yet; a scrollable with an empty
						 // viewport is skipped and retried on a later layout pass.
						 if (v.vp == default)
						 {
							 var scrollable = v.repeater.FindAncestorOfType<IScrollable>();
							 if (scrollable != null)
							 {
								 if (scrollable.Viewport != default)
								 {
									 ((ILayoutable)v.repeater).EffectiveViewportChanged(new EffectiveViewportChangedEventArgs(new Rect((Point)scrollable.Offset, scrollable.Viewport)));
								 }
							 }
						 }
						 else
						 {
							 // A real viewport has arrived, so every subscription is ended.
							 cd.Dispose();
						 }
					 })
				   .DisposeWith(cd);

			eventObservable.DetachedFromLogicalTree
					.Take(1)
					.Subscribe(a => cd.Dispose())
					.DisposeWith(cd);

			// Clearing the flag ends it as well.
			repeater.GetObservable(HackFixEffectiveViewportProblemProperty)
					.Where(v => !v)
					.Take(1)
					.Subscribe(a => cd.Dispose())
					.DisposeWith(cd);
		}
	}
}
