/*
 * Draws a segment's name as a one-cell grid holding a single label, placed horizontally at the
 * segment's scaled start plus the current horizontal scroll. The constructor builds the layout and
 * the label, then subscribes to the segment's Name and Color so that each change updates the label
 * and asks for a new layout. The subscriptions are disposed through Disposables. Layout caps the
 * label width to the segment's pixel span. Render skips hidden or off-screen frames and clips any
 * part that is scrolled left of the layout frame's left edge.
 */
using System;
using System.Reactive.Disposables;
using System.Linq;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.Timeline.Views
{
    public class SegmentNameView : Grid, IMeasurable, IHScrollable, IHitTestable
    {
        private Label _label;
        /// <summary>
        /// Holds the last value passed to ScrollHorizontallyByOffset; GetAbsoluteFrame adds it to
        /// the x position.
        /// </summary>
        private float ScrollOffset { get; set; }
        private readonly TimelineViewModel _timeline;
        private double TotalMs => _timeline.Timing.Duration;
        private double AvailablePixels => _timeline.Timing.ScaledDuration;
        public SegmentViewModel Segment { get; }

        /// <summary>
        /// A fixed size that does not depend on the text.
        /// </summary>
        public SKSize DesiredSize => new(45, 10);

        public bool IsHidden { get; set; }
        /// <summary>
        /// Reports false while the label is null.
        /// </summary>
        public bool IsNameTruncated => _label?.IsTextTruncated ?? false;

        public SegmentNameView(SegmentViewModel dataContext, TimelineViewModel timeline)
        {
            Segment = dataContext;
            _timeline = timeline;
            DefineLayout();
            DefineViews();

            // WhenAnyValue also emits the current value on subscribe, so the label text is set
            // again straight away.
            Segment.WhenAnyValue(sn => sn.Name)
                .Subscribe(_ =>
                {
                    _label.Text = Segment.Name;
                    InvalidateLayout();
                })
                .DisposeWith(Disposables);

            Segment.WhenAnyValue(sn => sn.Color)
                .Subscribe(_ =>
                {
                    _label.ForegroundBrush = new ColorBrush(Segment.Color);
                    InvalidateLayout();
                })
                .DisposeWith(Disposables);
        }

        /// <summary>
        /// x is parent left + scroll offset + scaled segment start + 15, and y is parent top +
        /// layout y. For example, parent left 100, scroll -50 and scaled start 200 give x = 265.
        /// The size is taken unchanged from LayoutFrame.
        /// </summary>
        protected override SKRect GetAbsoluteFrame()
        {
            var parentOffset = Parent?.AbsoluteFrame ?? SKRect.Empty;

            var absLocation = parentOffset.Location +
                              new SKPoint(0, LayoutFrame.Location.Y) +
                              new SKPoint(ScrollOffset + Convert.ToSingle(Segment.GetScaledPosition(_timeline.Timing.Scale)) + 15, 0);
                
            var absSize = LayoutFrame.Size;

            return SKRect.Create(absLocation, absSize);
        }

        /// <summary>
        /// One star column and one 13-point row hold the label.
        /// </summary>
        private void DefineLayout()
        {
            ColumnDefinitions =
            [
                Definition.Stars(1),
            ];

            RowDefinitions =
            [
                Definition.Points(13)
            ];

            RowSpacing = 1;
        }

        private void DefineViews()
        {
            _label = new Label()
            {
                TextSize = 8,
                Text = Segment.Name,
                ForegroundBrush = new ColorBrush(Segment.Color),
                Background = TimelineStyles.MainBackground,
                
            };

            AddView(_label, 0, 0, 1, 1);
        }
        
        /// <summary>
        /// Pixels per ms is ScaledDuration / Duration; the segment's length in ms times that, minus
        /// 19, floored at 0, is the room for the label. For example, 1000 px over 10000 ms gives
        /// 0.1 px/ms, so a 2000–3000 ms segment gets 100 px, less 19 = 81. A label measuring 120 is
        /// then cut to 81. The frame top is fixed at 8.
        /// </summary>
        public override void Layout(SKRect available)
        {
            // DefineViews adds exactly one Label, so First finds it.
            var intrinsicWidth = Children.OfType<Label>().First().Measure();

            var pixelsPerMilliSecond = (float)(AvailablePixels / TotalMs);
            var availableWidth = (Segment.EndPosition - Segment.Position) * pixelsPerMilliSecond;
            availableWidth = Math.Max(0, availableWidth - 19);

            var width = Math.Min(intrinsicWidth, (float) availableWidth);

            var frame = SKRect.Create(available.Left, 8, width, available.Height);

            base.Layout(frame);
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (IsHidden)
            {
                return;
            }

            // Skips frames that lie wholly outside the canvas clip.
            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            // Nothing is drawn once the scrolled frame ends at or before the layout's left edge.
            if (AbsoluteFrame.Right <= LayoutFrame.Left)
            {
                return;
            }

            // Clips drawing so it starts at LayoutFrame.Left, shrinking the width by the overhang.
            // For example, absolute left 40, layout left 50 and width 80 give a clip from 50 with
            // width 70. The same test below pairs this Save with a Restore.
            if (AbsoluteFrame.Left < LayoutFrame.Left)
            {
                canvas.Save();
                canvas.ClipRect(
                    SKRect.Create(LayoutFrame.Left, AbsoluteFrame.Top,
                        AbsoluteFrame.Width - (LayoutFrame.Left - AbsoluteFrame.Left), AbsoluteFrame.Height));
            }

            base.Render(canvas, info, layerType);

            if (AbsoluteFrame.Left < LayoutFrame.Left)
            {
                canvas.Restore();
            }
        }

        /// <summary>
        /// Resetting the cached absolute frame makes the next read recompute it with the new
        /// offset.
        /// </summary>
        public void ScrollHorizontallyByOffset(double offset)
        {
            ScrollOffset = (float)offset;
            ResetAbsoluteFrame();
        }

        public bool HitTest(SKPoint location, out ShapePartHit partHit)
        {
            if (AbsoluteFrame.Contains(location))
            {
                partHit = ShapePartHit.Inside;
                return true;
            }
            
            partHit = ShapePartHit.None;
            return false;
        }
    }
}
