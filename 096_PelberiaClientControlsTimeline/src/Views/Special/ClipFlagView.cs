/*
 * Draws a filled right triangle in the top-right corner of an incident's frame whenever the bound
 * view model reports the incident as flagged. The constructor watches IsFlagged and asks for a
 * redraw on each change. Rendering stops early when the view is hidden or the frame lies off the
 * canvas. Otherwise it takes the triangle path from the render cache, building it through
 * ComposeContentRect when missing, and fills it with the clip flag brush.
 */
using System.Reactive.Disposables;
using Splat;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;
using System;
using System.Linq;
using Pelberia.Client.Controls.Skia.ViewModels;
using DynamicData;
using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline.Views.Special
{
    /// <summary>
    /// Флаг в форме треугольника в правом верхнем углу инцидента
    /// </summary>
    internal class ClipFlagView : View
    {
        protected IncidentViewModel DataContext { get; private set; }
        private readonly Pelberia.Client.Skia.Layout.Interfaces.IBrush _fill = new ColorBrush(TimelineStyles.ClipFlagColor);
        
        /// <summary>
        /// The setter discards any value, so visibility follows IsFlagged alone.
        /// </summary>
        public override bool Hidden { get => !DataContext.IsFlagged; set { } }

        public ClipFlagView(IncidentViewModel dataContext)
        {
            DataContext = dataContext ?? throw new System.ArgumentNullException(nameof(dataContext));

            DataContext.WhenAnyValue(_ => _.IsFlagged).Subscribe(a => Invalidate()).DisposeWith(Disposables);
        }

        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            if (Hidden)
            {
                return;
            }

            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            var path = RenderCache.GetOrCreateItem("flagPath", ComposeContentRect);
            _fill.Fill(canvas, path);
        }

        private SKPath ComposeContentRect()
        {
            // Both sides are capped by the frame, so the flag never extends past a small incident;
            // for example, a frame 6 wide with a flag width of 10 gives a triangle 6 wide.
            var width = Math.Min(AbsoluteFrame.Width, Style.Sizing.Composition.ClipFlagWidth);
            var height = Math.Min(AbsoluteFrame.Height, Style.Sizing.Composition.ClipFlagHeight);

            var path = new SKPath();
            // The path runs left along the top edge, then diagonally down to the right edge at the
            // flag height, then back up, so the right angle sits in the frame's top-right corner.
            path.MoveTo(new SKPoint(AbsoluteFrame.Right, AbsoluteFrame.Top));
            path.RLineTo(new SKPoint(-width, 0));
            path.RLineTo(new SKPoint(width, height));
            path.RLineTo(new SKPoint(0, -height));
            path.Close();
            return path;
        }
    }
}
