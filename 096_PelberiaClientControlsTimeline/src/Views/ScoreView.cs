/*
 * Draws a small "away-home" score label on the timeline. Its place is the score's position scaled
 * by the timeline's current scale, plus a scroll offset. The view is a one-column grid with rows
 * of 13, 2 and 13 points, and the label sits in the top row. Layout sets the width to the label's
 * measured text width. Render returns early when IsHidden is set, and otherwise clips anything
 * scrolled past the layout frame's left edge.
 */
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;

using SkiaSharp;

using System;
using System.Linq;
using System.Reactive.Linq;

using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline.Views
{
    internal class ScoreView : Grid, IMeasurable, IHScrollable
    {
        private readonly ScoreViewModel _dataContext;
        private readonly TimelineViewModel _timeline;

        /// <summary>
        /// A fixed 45 by 10 size, separate from the measured width Layout uses.
        /// </summary>
        public SKSize DesiredSize => new(45, 10);

        /// <summary>
        /// Checked only in Render; Layout and positioning still run while the view is hidden.
        /// </summary>
        public bool IsHidden { get; set; }


        private float ScrollOffset { get; set; }

        public ScoreView(ScoreViewModel dataContext, TimelineViewModel timeline)
        {
            _dataContext = dataContext;
            _timeline = timeline;
            DefineLayout();
            DefineViews();
        }

        protected override SKRect GetAbsoluteFrame()
        {
            SKRect parentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;

            // The timeline scale is read each time the frame is computed and is not observed here.
            // With the parent at x = 0, a scaled position of 120 and a scroll of -20, the label
            // starts at x = 100.
            SKPoint absoluteOrigin
                = parentFrame.Location
                + new SKPoint(0, LayoutFrame.Location.Y)
                + new SKPoint(ScrollOffset + Convert.ToSingle(_dataContext.GetScaledPosition(_timeline.Timing.Scale)), 0);
            SKSize absoluteSize = LayoutFrame.Size;
            SKRect frame = SKRect.Create(
                absoluteOrigin,
                absoluteSize);
            return frame;
        }

        private void DefineLayout()
        {
            // This component is implemented with a grid because of that it contains personalized components that need that dimensions
            // are calculated. If no grid is used size component never know the dimensions of that personalized components.
            ColumnDefinitions = new[] { Definition.Stars(1) };
            RowDefinitions = new[] { Definition.Points(13), Definition.Points(2), Definition.Points(13), };
            RowSpacing = 1;
        }

        private void DefineViews()
        {
            // The score text is built once at construction, so later score changes do not update
            // this label.
            AddView(new Label { TextSize = 8, Text = $"{_dataContext.AwayScore}-{_dataContext.HomeScore}", }, 0, 0, 1, 1);
        }

        public override void Layout(SKRect available)
        {
            // Relies on the Label added by DefineViews; First() throws if no Label child exists.
            // For example, a label measuring 18 gives an 18-wide frame.
            float width = Children.OfType<Label>().First().Measure();

            SKRect absoluteFrame = SKRect.Create(
                available.Left,
                available.Top,
                width,
                available.Height
            );
            base.Layout(absoluteFrame);
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (IsHidden)
            {
                return;
            }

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
            // Replaces the stored offset; the label's position moves only once the absolute frame
            // is computed again.
            ScrollOffset = (float)offset;
            ResetAbsoluteFrame();
        }
    }
}
