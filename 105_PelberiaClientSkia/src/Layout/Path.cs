/*
 * Draws a vector path stretched to fill the view's absolute frame, filled first and then stroked.
 * Setting ViewBox, Source, Fill or Stroke goes through the base class's SetAndInvalidate. At
 * render time, a matrix maps the chosen view box onto the frame.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using System.Runtime.CompilerServices;

namespace Pelberia.Client.Skia.Layout
{
    public class Path
      : View
    {
        private SKPath _source;
        private SKRect? _viewBox;
        private IBrush _fill;
        private Stroke _stroke;

        public SKRect? ViewBox
        {
            get
            {
                return _viewBox;
            }

            set
            {
                SetAndInvalidate(ref _viewBox, value);
            }
        }

        public SKPath Source
        {
            get
            {
                return _source;
            }

            set
            {
                SetAndInvalidate(ref _source, value);
            }
        }

        public IBrush Fill
        {
            get
            {
                return _fill;
            }

            set
            {
                SetAndInvalidate(ref _fill, value);
            }
        }

        public Stroke Stroke
        {
            get
            {
                return _stroke;
            }

            set
            {
                SetAndInvalidate(ref _stroke, value);
            }
        }

        /// <summary>
        /// A null Source draws nothing.
        /// </summary>
        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            if (Source == null)
            {
                return;
            }

            var frame = AbsoluteFrame;
            // A missing or empty ViewBox falls back to the path's own bounds, so the shape is
            // fitted tightly to the frame.
            var viewBox = ViewBox == null || ViewBox == SKRect.Empty ? Source.Bounds : ViewBox.Value;
            // X and Y are scaled separately, so the aspect ratio is not kept. A 100x50 frame over
            // a 24x24 view box scales x by about 4.17 and y by about 2.08.
            var xScale = frame.Width / viewBox.Width;
            var yScale = frame.Height / viewBox.Height;
            var matrix = SKMatrix.CreateScale(xScale, yScale);
            // The translation sends the view box's top-left corner to the frame's top-left corner.
            // With a view box left of 2, xScale 4 and frame left 10, TransX is 2, and a path x of
            // 2 lands at 10.
            matrix.TransX = frame.Left - (viewBox.Left * xScale);
            matrix.TransY = frame.Top - (viewBox.Top * yScale);
            // The transform is applied to a copy, so Source keeps its original coordinates across
            // renders. The copy is disposed after drawing.
            using (var path = new SKPath(Source))
            {
                path.Transform(ref matrix);
                Fill?.Fill(canvas, path);
                // Stroking happens after filling, so the outline is drawn on top of the fill.
                Stroke?.Brush.Stroke(canvas, path, Stroke.Size, Stroke.Style, Stroke.Cap, Stroke.Join);
            }
        }
    }
}
