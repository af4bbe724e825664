/*
 * Draws one interval as a two-part bar: a progress box covering SyncProgress percent of the usable
 * width, followed by a gray box for the rest. Layout sets the width to ScaledDuration, and
 * GetAbsoluteFrame places the bar at ScaledPosition plus the scroll offset from the parent's
 * origin. LayoutChildren leaves a 1-pixel gap before every interval but the first and after every
 * interval but the last. A SyncProgress change re-runs Layout on the current frame and invalidates
 * layout; a scale change only invalidates layout. Render clips whatever has scrolled left of the
 * layout frame's left edge.
 */
using Serilog;

using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Utilities;

using SkiaSharp;

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline.Views
{
    /// <summary>
    /// Represents a view of a interval in the timeline.
    /// </summary>
    internal class IntervalView : Grid, IHScrollable
    {
        /// <summary>
        /// The gap between neighbouring intervals. IntervalSegmentedView uses it too, so both views
        /// leave the same gaps.
        /// </summary>
        internal static readonly float GapWidthPx = 1;

        private IntervallineViewModel _dataContext;
        private Box _progressBox;
        private Box _remainingBox;

        /// <summary>
        /// Gets or sets the desired size of the view.
        /// </summary>
        public SKSize DesiredSize
            => new SKSize(
                (float)_dataContext.ScaledDuration,
                LayoutFrame.Height);

        /// <summary>
        /// Replaced by each ScrollHorizontallyByOffset call and added to the scaled position in
        /// GetAbsoluteFrame.
        /// </summary>
        private float ScrollOffset { get; set; }

        protected override SKRect GetAbsoluteFrame()
        {
            SKRect parentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;

            // Only the Y of LayoutFrame is used; the X comes from the parent, the scroll and
            // ScaledPosition.
            SKPoint absoluteOrigin
                = parentFrame.Location
                + new SKPoint(0, LayoutFrame.Location.Y)
                + new SKPoint(ScrollOffset + Convert.ToSingle(_dataContext.ScaledPosition), 0);
            SKSize absoluteSize = LayoutFrame.Size;
            SKRect frame = SKRect.Create(
                absoluteOrigin,
                absoluteSize);
            return frame;
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="dataContext"></param>
        public IntervalView(IntervallineViewModel dataContext)
        {
            _dataContext = dataContext;

            DefineViews();

            _dataContext.WhenAnyValue(_ => _.SyncProgress)
                .Subscribe(p => 
                {
                    // Lays out again with the current frame, so the children get widths for the
                    // new progress.
                    Layout(LayoutFrame);
                    InvalidateLayout();
                })
                .DisposeWith(Disposables);

            _dataContext.WhenAnyValue(_ => _.Scale)
                .Subscribe(p => 
                {
                    InvalidateLayout();
                })
                .DisposeWith(Disposables);
        }

        private void DefineViews()
        {
            #region Grid properties
            // A single star row and a single star column, so the grid itself does not split the
            // bar.
            ColumnDefinitions = new [] { Definition.Stars(1) };
            RowDefinitions = new [] { Definition.Stars(1) };
            #endregion

            #region Views

            _progressBox = new Box
            {
                Margin = 
                new Margin(0, 6, 0, 6),
                Fill = new ColorBrush(TimelineStyles.DownloadedIntervalColor),
            };
            AddView(_progressBox, 0, 0, 1, 1);
            _remainingBox = new Box { Margin = new Margin(0, 6, 0, 6), Fill = new ColorBrush(SKColor.Parse("#495057")) };
            AddView(_remainingBox);
            #endregion
        }

        public override void Layout(SKRect available)
        {
            // The width is taken from the view model, not from the available space.
            float width = (float)_dataContext.ScaledDuration;

            SKSize desiredSize = new
            (
                width,
                available.Height
            );
            SKRect absoluteFrame = SKRect.Create(
                available.Left,
                available.Top,
                desiredSize.Width,
                desiredSize.Height);

            base.Layout(absoluteFrame); // do our own calculation since inner content will force width to be the 100%
        }

        protected override void LayoutChildren(SKRect available)
        {
            // Example for a middle interval 100 wide at 40%: the gap is 1 and the total is 100 - 1
            // - 1 = 98. The progress box starts at 1 and is 39.2 wide; the remaining box starts at
            // 40.2 and is 58.8 wide. A first interval has no gap and a total of 99.
            float gapWidth = _dataContext.IsFirst ? 0 : GapWidthPx;
            float totalWidth = _dataContext.IsLast ? available.Width : available.Width - GapWidthPx;
            totalWidth = _dataContext.IsFirst ? totalWidth : totalWidth - GapWidthPx;
            // SyncProgress is a percentage, so it is divided by 100 before it scales the width.
            float progress = totalWidth * (float)(_dataContext.SyncProgress / 100);

            // Children use coordinates local to this view.
            _progressBox?.Layout(SKRect.Create(gapWidth, 0, progress, available.Height));
            _remainingBox?.Layout(SKRect.Create(gapWidth + progress, 0, totalWidth - progress, available.Height));
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            // Skips drawing when fully scrolled left of LayoutFrame.Left, and clips to start at
            // that edge when only partly past it.
            if (AbsoluteFrame.Right <= LayoutFrame.Left)
            {
                return;
            }

            if (AbsoluteFrame.Left < LayoutFrame.Left)
            {
                canvas.Save();
                canvas.ClipRect(
                    SKRect.Create(LayoutFrame.Left,
                        AbsoluteFrame.Top,
                        AbsoluteFrame.Width - (LayoutFrame.Left - AbsoluteFrame.Left),
                        AbsoluteFrame.Height));
            }
            base.Render(canvas, info, layerType);
            if (AbsoluteFrame.Left < LayoutFrame.Left)
            {
                canvas.Restore();
            }
        }

        public void ScrollHorizontallyByOffset(double offset)
        {
            ScrollOffset = (float)offset;
            ResetAbsoluteFrame();
        }
    }
}
