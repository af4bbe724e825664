/*
 * Draws the playhead tickline so that its height can stop at a chosen row instead of filling its
 * whole layout frame. When the view model's full-scope flag is set, the frame keeps the layout
 * height. Otherwise the height comes from the scope row count and the vertical scroll offset. Two
 * subscriptions recompute the frame and redraw it: one when the full-scope flag changes, and one
 * when the scope row or the starting row changes while scoping is active.
 */
using SkiaSharp;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Linq;
using System.Reactive.Linq;
using Style = Pelberia.Client.Controls.Timeline.Styles.Style;
using Pelberia.Client.Controls.Timeline.Styles;

namespace Pelberia.Client.Controls.Timeline
{
	public class ScopedTicklineView : TicklineView
	{
		protected override SKRect GetAbsoluteFrame()
		{
			// Only the height differs from the base frame. The x position is derived the same way
			// as in TicklineView, so both views line up.
			var size = DataContext.IsTicklineFullScope
				? LayoutFrame.Size
				: new SKSize(LayoutFrame.Size.Width, GetScopedHeight());

			return SKRect.Create(
				new SKPoint(LayoutFrame.Left + HScrollOffset + Convert.ToSingle(DataContext.Timing.ScaledPosition), LayoutFrame.Top),
				size);
		}

		public ScopedTicklineView(TimelineViewModel dataContext) : base(dataContext)
		{
			DataContext
				.WhenAnyValue(_ => _.IsTicklineFullScope)
				.Subscribe(a =>
				{
					ResetAbsoluteFrame();
					Invalidate();
				})
				.DisposeWith(Disposables);
			// The Where filter drops changes made while full scope is on, because the scoped
			// height is not used then. Turning full scope off passes the filter, so the frame is
			// also rebuilt by this subscription.
			DataContext
				.WhenAnyValue(_ => _.TicklineScopeToRow, _ => _.VSrollStartingRow, _ => _.IsTicklineFullScope)
				.Where(a => !a.Item3)
				.Subscribe(a =>
				{
					ResetAbsoluteFrame();
					Invalidate();
				})
				.DisposeWith(Disposables);
		}

		private int GetScopedHeight()
		{
			// A negative scope row is treated as zero rows.
			var faded = Math.Max(0, Convert.ToInt32(DataContext.TicklineScopeToRow));
			// Each row takes RowHeight + 1. For example, with RowHeight 20, scope row 3 and a
			// vertical offset of -15, the height is 21 * 3 - 15 = 48.
			var height = (Style.Sizing.Content.RowHeight + 1) * faded + Convert.ToInt32(VScrollOffset);
			// A scroll offset large enough to drive the height below zero collapses the line to
			// zero height rather than a negative size.
			return Math.Max(0, height);
		}
	}
}
