/*
 * Resizes a text box shape so its bounds fit its text while staying pinned to the edge or center
 * its alignments name. AutoSize takes an anchor point, growth fractions and the room left on the
 * canvas from the current bounds. It measures the text within that room, pads and clamps the size,
 * then places the new rectangle around the anchor. The result is written straight into the shape's
 * Bounds, so the old bounds serve only as the anchor source.
 */
using System;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers
{
    public static class TextBoxShapeAutoSizer
    {
        public static void AutoSize<TShape, TConfiguration>(TShape shape, SKSize canvasSize)
            where TShape : ShapeBase<TConfiguration>, IAutoSizingTextShape
            where TConfiguration : class, ITextBoxConfiguration
        {
            // The anchor is read from the bounds before they are replaced, so the aligned edge or
            // center stays put across repeated calls.
            var anchorDetails = GetAnchorDetails(shape.Bounds, shape.Configuration.HorizontalAlignment, shape.Configuration.VerticalAlignment, canvasSize);

            var newSize = shape.MeasureText(shape.Configuration.Text, anchorDetails.AvailableSize, true);
            // Adds 5 to both the measured width and height.
            newSize += new SKSize(5, 5);

            // A MinSize equal to SKSize.Empty skips the clamp; otherwise each dimension is raised
            // to at least the minimum.
            if (shape.MinSize != SKSize.Empty)
            {
                newSize = new SKSize(Math.Max(shape.MinSize.Width, newSize.Width), Math.Max(shape.MinSize.Height, newSize.Height));
            }

            var newBounds = PositionUponAnchor(newSize, anchorDetails);

            shape.Bounds = newBounds;
        }

        private static AnchorDetails GetAnchorDetails(SKRect rect, SKTextAlign horizontalAlignment, VerticalAlignment verticalAlignment, SKSize canvasSize)
        {
            AnchorDetails anchor;

            // This first pass sets only X, the horizontal growth split and the available width;
            // the vertical fields stay zero until the second pass replaces them. Centered at MidX
            // 300 on an 800-wide canvas, the width is 2 * min(300, 500) = 600, the widest box that
            // stays on the canvas on both sides.
            anchor = horizontalAlignment switch
            {
                SKTextAlign.Left   => new AnchorDetails(new SKPoint(rect.Left, 0), 0.0, 1.0, 0.0, 0.0, new SKSize(canvasSize.Width - rect.Left, 0)),
                SKTextAlign.Right  => new AnchorDetails(new SKPoint(rect.Right, 0), 1.0, 0.0, 0.0, 0.0, new SKSize(rect.Right, 0)),
                SKTextAlign.Center => new AnchorDetails(new SKPoint(rect.MidX, 0), 0.5, 0.5, 0.0, 0.0, new SKSize(2 * Math.Min(rect.MidX, canvasSize.Width - rect.MidX), 0)),
                _ => throw new ArgumentOutOfRangeException(nameof(horizontalAlignment), horizontalAlignment, null), };

            // Keeps X, the horizontal fractions and the width from the first pass. The constructor
            // takes growDown before growUp, so Top passes 1.0, 0.0 to grow only downward, and
            // Bottom passes the reverse.
            anchor = verticalAlignment switch
            {
                VerticalAlignment.Top    => new AnchorDetails(new SKPoint(anchor.Position.X, rect.Top), anchor.GrowLeft, anchor.GrowRight, 1.0, 0.0, new SKSize(anchor.AvailableSize.Width, canvasSize.Height - rect.Top)),
                VerticalAlignment.Bottom => new AnchorDetails(new SKPoint(anchor.Position.X, rect.Bottom), anchor.GrowLeft, anchor.GrowRight, 0.0, 1.0, new SKSize(anchor.AvailableSize.Width, rect.Bottom)),
                VerticalAlignment.Center => new AnchorDetails(new SKPoint(anchor.Position.X, rect.MidY), anchor.GrowLeft, anchor.GrowRight, 0.5, 0.5, new SKSize(anchor.AvailableSize.Width, 2 * Math.Min(rect.MidY, canvasSize.Height - rect.MidY))),
                _ => throw new ArgumentOutOfRangeException(nameof(verticalAlignment), verticalAlignment, null), };

            return anchor;
        }

        private static SKRect PositionUponAnchor(SKSize size, AnchorDetails anchor)
        {
            // Each fraction sets how much of the size lies on that side of the anchor; Right
            // alignment with anchor X 500 and width 120 gives left 380 and right 500.
            double left   = anchor.Position.X - (size.Width * anchor.GrowLeft);
            double right  = anchor.Position.X + (size.Width * anchor.GrowRight);
            double top    = anchor.Position.Y - (size.Height * anchor.GrowUp);
            double bottom = anchor.Position.Y + (size.Height * anchor.GrowDown);

            return new SKRect((float)left, (float)top, (float)right, (float)bottom);
        }

        /// <summary>
        /// In every case the left/right pair and the up/down pair each sum to 1, so the placed
        /// rectangle spans exactly the requested size.
        /// </summary>
        private class AnchorDetails
        {
            public AnchorDetails(SKPoint position, double growLeft, double growRight, double growDown, double growUp, SKSize availableSize)
            {
                Position      = position;
                GrowLeft      = growLeft;
                GrowRight     = growRight;
                GrowDown      = growDown;
                GrowUp        = growUp;
                AvailableSize = availableSize;
            }

            public SKPoint Position { get; }

            public double GrowLeft { get; }

            public double GrowRight { get; }

            public double GrowDown { get; }

            public double GrowUp { get; }

            public SKSize AvailableSize { get; }
        }
    }
}
