/*
 * Draws a buffer region right after an interval's end: a filled box with a centred "..." label. It
 * is placed at the interval's scaled position plus its scaled duration plus a scroll offset.
 * Layout gives it a width of the buffer duration, at least 3, times the interval scale, and
 * LayoutChildren stretches both children over that frame. Render clips off any part scrolled left
 * of the layout frame's left edge. HitTest applies the same clip before it checks the children.
 */
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Utilities;

using SkiaSharp;

using System;
using System.Linq;

namespace Pelberia.Client.Controls.Timeline.Views
{
    internal class BufferAreaView : Pelberia.Client.Skia.Layout.Container, IHScrollable, IHitTestable
    {
        /// <summary>
        /// This minimum is in duration units before scaling, not pixels.
        /// </summary>
        private static readonly int MinWidth = 3;
        
        private readonly IntervallineViewModel _interval;
        /// <summary>
        /// Replaced by each ScrollHorizontallyByOffset call and added in GetAbsoluteFrame.
        /// </summary>
        private float HScrollOffset { get; set; }

        protected override SKRect GetAbsoluteFrame()
        {
            var parentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;

            // The origin is LayoutFrame.Location shifted by the scroll plus the interval's end.
            // With layout at (0,0), a position of 200, a duration of 50 and a scroll of -30, the
            // buffer starts at x = 220.
            return SKRect.Create(
                LayoutFrame.Location
                + new SKPoint(HScrollOffset + Convert.ToSingle(_interval.ScaledDuration + _interval.ScaledPosition), 0),
                size: LayoutFrame.Size);
        }

        public BufferAreaView(IntervallineViewModel interval)
        {
            _interval = interval;

            DefineViews();
        }

        private void DefineViews()
        {
            var box = new Box { Fill = TimelineStyles.LiveBufferOverlayColor };
            AddView(box);
            var label = new Label
            {
                ForegroundBrush = TimelineStyles.LiveBufferForegroundColor,
                TextSize = 24,
                HorizontalAlignment = Alignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Text = "...",
            };
            AddView(label);
        }

        public override void Layout(SKRect available)
        {
            // Example: BufferDuration 1 and Scale 2 give Max(1, 3) * 2 = 6 pixels, while
            // BufferDuration 10 gives 20.
            float width = Convert.ToSingle(Math.Max(_interval.BufferDuration, MinWidth) * _interval.Scale);

            SKRect absoluteFrame = SKRect.Create(
                available.Left,
                available.Top,
                width,
                available.Height);

            base.Layout(absoluteFrame);
        }

        protected override void LayoutChildren(SKRect available)
        {
            foreach (View child in Children)
            {
                // Children are laid out at origin (0,0) with this view's full size, so the box and
                // the label both cover it.
                child.Layout(new SKRect(0, 0, available.Width, available.Height));
            }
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
            HScrollOffset = (float)offset;
            ResetAbsoluteFrame();
        }

        public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
        {
            hitPoint = ShapePartHit.None;

            // Clipped rectangle if any part of the view is out of visible boundaries
            SKRect clipedRectangle = AbsoluteFrame.Left < LayoutFrame.Left
                ? SKRect.Create(LayoutFrame.Left,
                    AbsoluteFrame.Top,
                    AbsoluteFrame.Width - (LayoutFrame.Left - AbsoluteFrame.Left),
                    AbsoluteFrame.Height)
                : AbsoluteFrame;
            // A hit must fall inside the visible, clipped rectangle and also inside at least one
            // child's absolute frame.
            bool hit = clipedRectangle.Contains(location) &&
                       Children.Any(x => x.AbsoluteFrame.Contains(location));
            if (hit)
                hitPoint = ShapePartHit.Inside;

            return hit;
        }
    }
}
