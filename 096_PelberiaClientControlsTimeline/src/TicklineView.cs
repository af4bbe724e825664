/*
 * Draws the playhead as a two-pixel vertical line across its frame's height. The x position is the
 * layout left plus the horizontal scroll offset plus Timing.ScaledPosition. The frame is
 * recomputed when the playhead position changes and on every scroll call. The vertical offset is
 * stored for subclasses and plays no part in this base frame.
 */
using System;
using System.Reactive.Disposables;
using Style = Pelberia.Client.Controls.Timeline.Styles.Style;
using Pelberia.Client.Skia.Layout;
using SkiaSharp;
using ReactiveUI;
using Pelberia.Client.Skia.Interfaces;
using System.Reactive.Linq;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Controls.Timeline.Styles;

namespace Pelberia.Client.Controls.Timeline
{
	public class TicklineView : View, IHScrollable, IVScrollable
	{
		private IBrush _fill;

		/// <summary>
		/// Both offsets are absolute values set by the scroll methods and readable by subclasses.
		/// </summary>
		protected float HScrollOffset { get; private set; }

		protected float VScrollOffset { get; private set; }

		protected TimelineViewModel DataContext { get; }

		public override RenderLayerType RenderLayerType
		{
			get { return RenderLayerType.Foreground; }
		}

		public IBrush Fill
		{
			get { return _fill; }
			set { SetAndInvalidate(ref _fill, value); }
		}

		protected override SKRect GetAbsoluteFrame()
		{
			return SKRect.Create(
				new SKPoint(LayoutFrame.Left + HScrollOffset + Convert.ToSingle(DataContext.Timing.ScaledPosition), LayoutFrame.Top),
				LayoutFrame.Size);
		}

		public TicklineView(TimelineViewModel dataContext)
		{
			DataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
			DataContext.Timing
				.WhenAnyValue(_ => _.ScaledPosition)
				.Subscribe(a =>
				{
					ResetAbsoluteFrame();
					Invalidate();
				}).DisposeWith(Disposables);
			Fill = new ColorBrush(SKColor.Parse("#CC0033"));
		}

		/// <summary>
		/// Laid out HeaderWidth wide, but the line is drawn around the frame's left edge, not its
		/// centre.
		/// </summary>
		public override void Layout(SKRect available)
		{
			var frame = SKRect.Create(
				available.Left,
				available.Top,
				Style.Sizing.Tickline.HeaderWidth,
				available.Height);

			base.Layout(frame);
		}

		protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
		{
			if (canvas.QuickReject(AbsoluteFrame))
			{
				return;
			}

			// Skips drawing when the playhead has scrolled left of the layout start.
			if (LayoutFrame.Left > AbsoluteFrame.Left)
			{
				return;
			}

			Fill.FillRect(canvas, ComposeLineRect());
		}

		/// <summary>
		/// Runs from x - 1 to x + 1, so half of the line lies left of the frame.
		/// </summary>
		private SKRect ComposeLineRect()
		{
			return new SKRect(
				AbsoluteFrame.Left - 1f,
				AbsoluteFrame.Top,
				AbsoluteFrame.Left + 1f,
				AbsoluteFrame.Bottom);
		}

		public void ScrollHorizontallyByOffset(double offset)
		{
			HScrollOffset = (float)offset;
			ResetAbsoluteFrame();
			Invalidate();
		}

		/// <summary>
		/// The base frame ignores this value, but the reset still matters for subclasses whose
		/// frame reads VScrollOffset.
		/// </summary>
		public void ScrollVerticallyByOffset(double offset)
		{
			VScrollOffset = (float)offset;
			ResetAbsoluteFrame();
			Invalidate();
		}
	}
}
