/*
 * Draws a thin vertical pin marking either the start or the end of a segment on the foreground
 * layer, placed at the segment's scaled start or end plus the horizontal scroll. The constructor
 * subscribes to the timing's ScaledPosition so the absolute frame is recomputed and the pin
 * redrawn whenever it changes. Render culls and clips like the name view, and RenderSelf draws
 * only when the pin is not past the left edge. DrawPin tints the pin for selection and hover. Hit
 * tests use a widened frame, and mouse move and leave toggle the hover state.
 */
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Utilities;
using MouseEventData = Pelberia.Client.Skia.Interfaces.MouseEventData;

namespace Pelberia.Client.Controls.Timeline.Views
{
    public class SegmentPinView : View, IHScrollable, IHitTestable, IMouseInteractive
    {
        private float ScrollOffset { get; set; }
        /// <summary>
        /// Width and height of the square header drawn beside the top of the pin.
        /// </summary>
        private readonly float _headerWidth = 7;
        private readonly float _headerHeight = 7;

        /// <summary>
        /// Inflate with (7, 0) widens the hit area by 7 px on both the left and the right and
        /// leaves the height as is, so the 5 px frame becomes 19 px.
        /// </summary>
        private static readonly SKSize InflatedHitArea = new SKSize(7, 0);

        protected TimelineViewModel Timeline { get; }
        public SegmentViewModel Segment { get; }

        public override RenderLayerType RenderLayerType => RenderLayerType.Foreground;

        private IBrush _fill;

        /// <summary>
        /// Setting a new brush invalidates the view.
        /// </summary>
        public IBrush Fill
        {
            get => _fill;
            set => SetAndInvalidate(ref _fill, value);
        }

        public bool IsDragging { get; set; }

        /// <summary>
        /// Chooses between the segment's start and end position, and the side on which the header
        /// and arrow are drawn.
        /// </summary>
        public bool IsStart { get; }
        private bool _isMouseOver;
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetAndInvalidate(ref _isSelected, value);
        }


        /// <summary>
        /// A null timeline throws ArgumentNullException; the segment is not checked.
        /// </summary>
        public SegmentPinView(
            TimelineViewModel timeline, 
            SegmentViewModel segment,
            bool isStart)
        {
            this.Timeline = timeline ?? throw new ArgumentNullException(nameof(timeline));
            Segment = segment;
            IsStart = isStart;

            // Also fires once on subscribe, because WhenAnyValue emits the current value.
            Timeline.Timing.WhenAnyValue(@_ => @_.ScaledPosition)
                .Subscribe(a =>
                {
                    ResetAbsoluteFrame();
                    Invalidate();
                })
                .DisposeWith(Disposables);

            Fill = new ColorBrush(Segment.Color);
        }
        
        public double GetScaledPosition()
        {
            if (IsStart)
            {
                return Segment.GetScaledPosition(Timeline.Timing.Scale);
            }
            else
            {
                return Segment.GetScaledEndPosition(Timeline.Timing.Scale);
            }
        }

        /// <summary>
        /// x is parent left + scroll offset + scaled start or end position, with no extra margin; y
        /// comes from the layout frame.
        /// </summary>
        protected override SKRect GetAbsoluteFrame()
        {
            var parentOffset = Parent?.AbsoluteFrame ?? SKRect.Empty;

            var absLocation = parentOffset.Location +
                              new SKPoint(0, LayoutFrame.Location.Y) +
                              new SKPoint(ScrollOffset + Convert.ToSingle(GetScaledPosition()), 0);

            var absSize = LayoutFrame.Size;


            return SKRect.Create(absLocation, absSize);
        }

        public override void Layout(SKRect available)
        {
            // A 5 px wide frame that starts 8 px down and loses those 8 px from its height.
            var frame = SKRect.Create(available.Left, 8, 5, available.Height - 8);
            base.Layout(frame);
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            if (AbsoluteFrame.Right <= LayoutFrame.Left)
            {
                return;
            }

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

        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            // A pin partly scrolled past the left edge is not drawn at all, even though Render has
            // set a clip for it.
            if(LayoutFrame.Left > AbsoluteFrame.Left) { return; }

            DrawPin(canvas);
        }

        /// <summary>
        /// Selection turns the color white, or DarkSlateGray when the segment is already white.
        /// Hover then darkens a white color by 40 and lightens any other by 40. The line is a thin
        /// stroked rect from left+0.5 to left+2 for a start pin, or from left-2 to left-0.5 for an
        /// end pin.
        /// </summary>
        private void DrawPin(SKCanvas canvas)
        {
            using var line = new SKPath();

            var color = Segment.Color;

            if (IsSelected)
            {
                color = color == SKColors.White ? SKColors.DarkSlateGray : SKColors.White;
            }

            if (_isMouseOver)
            {
                color = color == SKColors.White ? color.Darken(40) : color.Lighten(40);
            }

            var top = AbsoluteFrame.Top;

            var xStart = AbsoluteFrame.Left + (IsStart ? 0.5f : -2);
            var xEnd = AbsoluteFrame.Left + (IsStart ? 2 : -0.5f);

            line.AddRect(new SKRect(xStart, top, xEnd, AbsoluteFrame.Bottom));
            using var strokePaint = new SKPaint { Color = color, Style = SKPaintStyle.Stroke, StrokeWidth = 1, IsAntialias = true};
            canvas.DrawPath(line, strokePaint);

            using var header = new SKPath();
            using var arrow = new SKPath();

            // A start pin puts the header to the right of the line, with a filled triangle under
            // it that runs from the header's outer corner back to the line, 4 px deep. An end pin
            // mirrors this to the left.
            if (IsStart)
            {
                header.AddRect(new SKRect(xEnd, top, xEnd + _headerWidth, top + _headerHeight));
                arrow.MoveTo(xEnd + _headerWidth, top + _headerHeight);
                arrow.LineTo(xEnd, top + _headerHeight + 4);
                arrow.LineTo(xEnd, top + _headerHeight);
                arrow.Close();
            }
            else
            {
                header.AddRect(new SKRect(xStart - _headerWidth, top, xStart, top + _headerHeight));
                arrow.MoveTo(xStart - _headerWidth, top + _headerHeight);
                arrow.LineTo(xStart, top + _headerHeight + 4);
                arrow.LineTo(xStart, top + _headerHeight);
                arrow.Close();
            }

            canvas.DrawPath(header, strokePaint);
            using var fillPaint = new SKPaint { Color = color, Style = SKPaintStyle.Fill, StrokeWidth = 1, IsAntialias = true };
            canvas.DrawPath(arrow, fillPaint);
        }
        
        public void ScrollHorizontallyByOffset(double offset)
        {
            ScrollOffset = (float)offset;
            
            ResetAbsoluteFrame();
        }

        /// <summary>
        /// SKRect is a struct, so inflating the local copy leaves AbsoluteFrame unchanged.
        /// </summary>
        public bool HitTest(SKPoint location, out ShapePartHit partHit)
        {
            var hitArea = AbsoluteFrame;
            hitArea.Inflate(InflatedHitArea);
            partHit = hitArea.Contains(location) ? ShapePartHit.Inside : ShapePartHit.None;
            return partHit != ShapePartHit.None;
        }

        public override void MouseMove(Pelberia.Client.Skia.Interfaces.MouseEventData eventData)
        {
            // Invalidates only on the first move after entering, not on every move.
            if (!_isMouseOver)
            {
                _isMouseOver = true;
                Invalidate();
            }
        }

        public override void MouseLeave(Pelberia.Client.Skia.Interfaces.MouseEventData eventData)
        {
            _isMouseOver = false;
            Invalidate();
        }
    }
}
