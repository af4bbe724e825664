/*
 * Draws a small bookmark marker on the timeline as a stroked five-point outline. Its horizontal
 * place is the bookmark's position scaled by the timeline's current scale, plus a scroll offset.
 * The constructor watches the timing's ScaledPosition, and each change resets the absolute frame
 * and requests a redraw. Layout fixes a 5 by 7 frame, GetAbsoluteFrame shifts it sideways, and
 * Render clips any part scrolled left of the layout frame's left edge. Mouse move and leave toggle
 * a hover flag that lightens the outline, and HitTest uses a 7 by 7 square centred on the marker.
 */
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Utilities;

using SkiaSharp;

using System;
using System.Reactive.Disposables;

using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline.Views
{
    public class BookmarkView : View, IHScrollable, IHitTestable, IMouseInteractive
    {
        /// <summary>
        /// Marker size in pixels, used for the layout frame. The polygon in Draw has its own
        /// hard-coded 5 by 7 points, so changing these alone does not resize the drawn shape.
        /// </summary>
        private const float Width = 5;
        private const float Height = 7;
        /// <summary>
        /// Layout uses this as the frame's Top, and GetAbsoluteFrame adds it to the parent's
        /// origin.
        /// </summary>
        private const float VerticalOffsetInParent = 17;
        /// <summary>
        /// MouseMove sets this and MouseLeave clears it; Draw reads it to pick the outline color.
        /// </summary>
        private bool _isMouseOver;


        /// <summary>
        /// Holds the latest offset given to ScrollHorizontallyByOffset. Each call replaces it
        /// rather than adding to it, and GetAbsoluteFrame adds it after the clamp.
        /// </summary>
        private float ScrollOffset { get; set; }

        protected TimelineViewModel TimelineViewModel { get; }

        public BookmarkViewModel ViewModel { get; }

        public override RenderLayerType RenderLayerType => RenderLayerType.Foreground;
        public bool IsDragging { get; set; }

        public BookmarkView(TimelineViewModel timeline, BookmarkViewModel viewModel)
        {
            // The timeline is required because the constructor subscribes to its timing at once.
            // The view model is not checked, but GetScaledPosition dereferences it.
            TimelineViewModel = timeline ?? throw new ArgumentNullException(nameof(timeline));
            ViewModel = viewModel;

            TimelineViewModel.Timing.WhenAnyValue(_ => _.ScaledPosition)
                .Subscribe(a =>
                {
                    ResetAbsoluteFrame();
                    Invalidate();
                })
                .DisposeWith(Disposables);
        }

        public double GetScaledPosition()
        {
            return ViewModel.GetScaledPosition(TimelineViewModel.Timing.Scale);
        }

        protected override SKRect GetAbsoluteFrame()
        {
            SKRect parentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;

            // The marker is centred on its position, and the result is clamped so it never starts
            // before zero. With a scaled position of 100 and a scroll of -40: 100 - 2.5 = 97.5,
            // then 97.5 - 40 = 57.5. With a position of 1, Max(0, -1.5) = 0, so only the scroll
            // moves it.
            float scaledPosition = ScrollOffset + Math.Max(0, Convert.ToSingle(GetScaledPosition()) - (Width / 2));
            
            float verticalPosition = LayoutFrame.Top;
            
            SKPoint absoluteOrigin
                = parentFrame.Location
                + new SKPoint(scaledPosition, verticalPosition);
            SKSize absoluteSize = LayoutFrame.Size;
            SKRect frame = SKRect.Create(
                absoluteOrigin,
                absoluteSize);
            return frame;
        }

        /// <summary>
        /// A 7 by 7 hit square, wider than the 5-pixel marker, so it is easier to point at.
        /// </summary>
        private static readonly SKSize InflatedHitArea = new(7f, 7f);

        public override void Layout(SKRect available)
        {
            // Only available.Left is used; the top, width and height always come from the
            // constants above.
            SKRect absoluteFrame = SKRect.Create(
                available.Left,
                VerticalOffsetInParent,
                Width,
                Height);

            base.Layout(absoluteFrame);
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            // Render skips the marker once its right edge has scrolled to or past
            // LayoutFrame.Left. If it is only partly past, it clips the drawing to start at
            // LayoutFrame.Left. For example, with Left at 0, AbsoluteFrame.Left at -2 and width 5,
            // the clip starts at 0 and is 3 wide.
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
            // The same test is repeated so that Restore runs only when Save ran.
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

            // RenderSelf draws nothing once the marker's left edge passes LayoutFrame.Left, so a
            // partly scrolled marker is hidden rather than cut.
            if (LayoutFrame.Left > AbsoluteFrame.Left)
            {
                return;
            }

            Draw(canvas);
        }

        private void Draw(SKCanvas canvas)
        {
            SKColor color = SKColors.DarkGray;
            if (_isMouseOver)
            {
                // Hovering lightens the dark gray outline by 80.
                color = color.Lighten(80);
            }

            using SKPath path = new();

            // The points are in local coordinates, with the notch tip at (2.5, 4.9). The path is
            // moved to the frame's top-left afterwards.
            path.AddPoly(new[]
            {
                new SKPoint(0, 0),
                new SKPoint(5, 0),
                new SKPoint(5, 7),
                new SKPoint(2.5f, 4.9f),
                new SKPoint(0, 7),
            }, close: true);
            path.Close();

            path.Transform(SKMatrix.CreateTranslation(AbsoluteFrame.Left, AbsoluteFrame.Top));

            using SKPaint paint = new SKPaint
            {
                Color = color,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 1,
                IsAntialias = true,
            };
            canvas.DrawPath(path, paint);
        }

        public bool HitTest(SKPoint location, out ShapePartHit partHit)
        {
            // The hit square is centred on the frame's MidX and aligned to its top. For a marker
            // at left 57.5, MidX is 60, so hits land from 56.5 to 63.5 across and from Top to Top
            // + 7 down.
            var hitArea = SKRect.Create(AbsoluteFrame.MidX - InflatedHitArea.Width / 2, AbsoluteFrame.Top, InflatedHitArea.Width, InflatedHitArea.Height);
            partHit = hitArea.Contains(location) ? ShapePartHit.Inside : ShapePartHit.None;
            return partHit != ShapePartHit.None;
        }

        public void ScrollHorizontallyByOffset(double offset)
        {
            ScrollOffset = (float)offset;
            ResetAbsoluteFrame();
        }

        public override void MouseMove(MouseEventData eventData)
        {
            // Only the first move after entering redraws, so repeated moves cost nothing.
            if (!_isMouseOver)
            {
                _isMouseOver = true;
                Invalidate();
            }
        }

        public override void MouseLeave(MouseEventData eventData)
        {
            _isMouseOver = false;
            Invalidate();
        }
    }
}
