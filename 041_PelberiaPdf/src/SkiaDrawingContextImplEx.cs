/*
 * Converts drawing calls whose geometry, bitmaps, text or glyph runs belong to another platform
 * backend into Skia objects before drawing them through the wrapped Skia context. Geometry is
 * rebuilt from the Avalonia geometry held by the visual in Context, so Context must point at the
 * visual whose draw calls follow. Borders and ContentPresenters whose geometry cannot be rebuilt
 * are redrawn from their own border properties by BorderRenderHelper. Other unconvertible geometry
 * is handed to DrawGeometryAsImage. Bitmaps are converted by saving to a memory stream and
 * reloading through the PDF factory, and text and glyph runs go through PdfPlatformHelper.
 */
using Avalonia.VisualTree;
using SharpDX;
using System;
using System.Linq;
using Avalonia.Platform;
using Avalonia.Skia;
using Avalonia.Media;
using Avalonia.Utilities;
using Avalonia.Media.Imaging;
using Avalonia.Skia.Helpers;
using Avalonia.Collections;
using SkiaSharp;
using Avalonia;
using Avalonia.Visuals.Media.Imaging;
using System.IO;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Shapes;
using Avalonia.Rendering;
using Avalonia.Media.TextFormatting;

namespace Pelberia.Pdf
{
    /// <summary>
    /// The explicit IDrawingContextImpl members intercept calls made through the interface, convert
    /// their arguments where needed, and pass them to the inherited overloads of the same names.
    /// </summary>
    class SkiaDrawingContextImplEx : WrapperSkiaDrawingContextImpl, IDrawingContextImplEx, IVisualRenderContext
    {
        /// <summary>
        /// Read by the geometry conversion and by the Border/ContentPresenter fallback in
        /// DrawGeometry; a stale value makes both match the wrong visual.
        /// </summary>
        public IVisual Context { get; set; }

        private readonly IVisualBrushRenderer _visualBrushRenderer;

        private readonly Vector _dpi;

        /// <summary>
        /// Last Border or ContentPresenter redrawn by the fallback in DrawGeometry, so that further
        /// unconvertible geometry calls for the same visual do not draw its border again.
        /// </summary>
        private IVisual _previousBorder;

        /// <summary>
        /// Only the brush renderer and DPI are taken from createInfo here; the rest of createInfo
        /// goes to the base constructor.
        /// </summary>
        public SkiaDrawingContextImplEx(DrawingContextImpl.CreateInfo createInfo, params IDisposable[] disposables):
            base(createInfo)
        {
            _visualBrushRenderer = createInfo.VisualBrushRenderer;

            _dpi = createInfo.Dpi;
        }

        /// <summary>
        /// Text from another backend is converted to a Skia formatted-text object before the
        /// inherited DrawText draws it.
        /// </summary>
        void IDrawingContextImpl.DrawText(IBrush foreground, Point origin, IFormattedTextImpl text) =>
          DrawText(foreground, origin, ToSkiaImpl(text));

        /// <summary>
        /// The source is converted to a Skia bitmap reference when it is not one already, then
        /// drawn with the same opacity, rectangles and interpolation mode.
        /// </summary>
        void IDrawingContextImpl.DrawBitmap(IRef<IBitmapImpl> source, double opacity, Rect sourceRect, Rect destRect, global::Avalonia.Visuals.Media.Imaging.BitmapInterpolationMode bitmapInterpolationMode)
        {
            var skiaSource = ToSkiaImpl(source);
            try
            {
                DrawBitmap(skiaSource, opacity, sourceRect, destRect, bitmapInterpolationMode);
            }
            finally
            {
                // Only a reference created by the conversion is disposed; the caller's own
                // reference is left untouched even when drawing throws.
                if (!ReferenceEquals(skiaSource, source))
                    skiaSource.Dispose();
            }
        }

        /// <summary>
        /// Same conversion and disposal rule as the other DrawBitmap overload, for the opacity-mask
        /// variant.
        /// </summary>
        void IDrawingContextImpl.DrawBitmap(IRef<IBitmapImpl> source, IBrush opacityMask, Rect opacityMaskRect, Rect destRect)
        {
            var skiaSource = ToSkiaImpl(source);
            try
            {
                DrawBitmap(skiaSource, opacityMask, opacityMaskRect, destRect);
            }
            finally
            {
                if (!ReferenceEquals(skiaSource, source))
                    skiaSource.Dispose();
            }
        }

        /// <summary>
        /// Tries, in order: a Skia geometry rebuilt from Context, a border redraw for Border and
        /// ContentPresenter visuals, and finally drawing the original geometry as an image.
        /// </summary>
        void IDrawingContextImpl.DrawGeometry(IBrush brush, IPen pen, IGeometryImpl geometry)
        {
            var geometry2 = ToSkiaImpl(geometry);
            // Null means neither the geometry itself nor the Context visual could supply a Skia
            // geometry.
            if (geometry2 == null)
            {
                if (Context is Border || Context is ContentPresenter)
                {
                    // A Border or ContentPresenter may issue several geometry calls while
                    // rendering; after the first has redrawn its whole border, later calls for the
                    // same visual draw nothing.
                    if (Context == _previousBorder)
                    {
                        return;
                    }

                    if (Context is Border borderVisual)
                    {
                        // Bounds.Size is used with an origin of (0,0), so the border is drawn in
                        // the visual's local coordinates.
                        BorderRenderHelper.Render(this, borderVisual.Bounds.Size, borderVisual.BorderThickness, borderVisual.CornerRadius, borderVisual.Background, borderVisual.BorderBrush);
                    }
                    else
                    {
                        var presenter = Context as ContentPresenter;
                        BorderRenderHelper.Render(this, presenter.Bounds.Size, presenter.BorderThickness, presenter.CornerRadius, presenter.Background, presenter.BorderBrush);
                    }

                    _previousBorder = Context;
                }
                else
                {
                    // Clearing the marker here lets the next Border or ContentPresenter be redrawn
                    // even if it is the same instance as before.
                    _previousBorder = null;
                    // n counts failures: the first SharpDXException triggers one more attempt, and
                    // a second one is swallowed so the geometry is skipped without stopping the
                    // render.
                    int n = 0;
                    while (true)
                    {
                        try
                        {
                            DrawGeometryAsImage(brush, pen, geometry);
                        }
                        catch (SharpDXException)
                        {
                            if (n++ < 1)
                            {
                                continue;
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                // The rebuilt geometry is drawn in place of the original one, with the same brush
                // and pen.
                DrawGeometry(brush, pen, geometry2);
            }
        }

        /// <summary>
        /// Glyph runs from another backend are converted by PdfPlatformHelper; Skia glyph runs are
        /// passed through unchanged.
        /// </summary>
        void IDrawingContextImpl.DrawGlyphRun(IBrush foreground, GlyphRun glyphRun)
        {
            if (PdfPlatformHelper.Current.IsSkiaImpl(glyphRun))
            {
                DrawGlyphRun(foreground, glyphRun);
            }
            else
            {
                DrawGlyphRun(foreground, PdfPlatformHelper.Current.ToSkiaImpl(glyphRun));
            }
        }

        /// <summary>
        /// A platform geometry carries no readable shape data here, so the shape is recovered from
        /// the Context visual: a Shape's RenderedGeometry, or otherwise the Geometry of a
        /// DrawingPresenter's GeometryDrawing.
        /// </summary>
        private IGeometryImpl ToSkiaImpl(IGeometryImpl geometry)
        {
            if (PdfPlatformHelper.Current.IsSkiaImpl(geometry))
                return geometry;

            var renderable = (Context as Avalonia.Controls.Shapes.Shape)?.RenderedGeometry;
            if (renderable == null && Context is DrawingPresenter dp)
            {
                renderable = (dp.Drawing as GeometryDrawing)?.Geometry;
            }

            // The visual's geometry is only used when its PlatformImpl is the very object being
            // drawn, so a geometry from some other visual is never substituted.
            if (renderable != null && renderable.PlatformImpl == geometry)
            {
                var impl = ToSkiaImpl(renderable);
                if (impl != null)
                {
                    // The rebuilt geometry has no transform of its own, so a non-identity
                    // transform on the source geometry is applied here; an identity transform is
                    // skipped.
                    if (renderable.Transform != null && renderable.Transform.Value != Matrix.Identity)
                        impl = impl.WithTransform(renderable.Transform.Value);

                    return impl;
                }

                // When the rendered geometry is of a kind that cannot be rebuilt, for example a
                // StreamGeometry, a Path gets a second try from its Data property.
                if (Context is Avalonia.Controls.Shapes.Path path)
                {
                    impl = ToSkiaImpl(path.Data);
                    if (impl != null)
                    {
                        if (renderable.Transform != null && renderable.Transform.Value != Matrix.Identity)
                            impl = impl.WithTransform(renderable.Transform.Value);

                        return impl;
                    }
                }
            }

            // Null makes DrawGeometry fall back to the border redraw or to drawing as an image.
            return null;
        }

        /// <summary>
        /// Rebuilds an Avalonia Geometry as a stream geometry from the PDF factory's PRI, returning
        /// null for StreamGeometry and for any type not handled below.
        /// </summary>
        private IGeometryImpl ToSkiaImpl(Geometry geometry)
        {
            if (geometry is PathGeometry)
            {
                var g = geometry as PathGeometry;

                var impl = AvaloniaLocator.Current.GetService<IPdfFactory>().PRI.CreateStreamGeometry();
                using (var context = new StreamGeometryContext(impl.Open()))
                {
                    context.SetFillRule(g.FillRule);

                    foreach (var figure in g.Figures)
                    {
                        // Each figure is replayed into the same stream geometry, keeping its start
                        // point, filled flag and closed flag, and the fill rule set above applies
                        // to all of them.
                        context.BeginFigure(figure.StartPoint, figure.IsFilled);

                        foreach (var segment in figure.Segments)
                        {
                            var line = segment as LineSegment;
                            var arc = segment as ArcSegment;
                            var bezier = segment as BezierSegment;
                            var quadraticBezier = segment as QuadraticBezierSegment;

                            if (line != null)
                            {
                                context.LineTo(line.Point);
                            }
                            else if (arc != null)
                            {
                                context.ArcTo(arc.Point, arc.Size, arc.RotationAngle, arc.IsLargeArc, arc.SweepDirection);
                            }
                            else if (bezier != null)
                            {
                                context.CubicBezierTo(bezier.Point1, bezier.Point2, bezier.Point3);
                            }
                            else if (quadraticBezier != null)
                            {
                                context.QuadraticBezierTo(quadraticBezier.Point1, quadraticBezier.Point2);
                            }
                            else
                            {
                                // Segment types other than line, arc, cubic and quadratic Bézier
                                // throw instead of being dropped silently.
                                throw new NotSupportedException();
                            }
                        }

                        context.EndFigure(figure.IsClosed);
                    }
                }
                return impl;
            }
            else if (geometry is StreamGeometry)
            {
                // A StreamGeometry's content is not read back here, so it cannot be replayed and
                // null is returned.
                return null;
            }
            else if (geometry is LineGeometry)
            {
                var g = geometry as LineGeometry;

                var impl = AvaloniaLocator.Current.GetService<IPdfFactory>().PRI.CreateStreamGeometry();
                using (var context = impl.Open())
                {
                    // A line becomes a single unfilled and unclosed figure, so it can only be
                    // stroked.
                    context.BeginFigure(g.StartPoint, false);
                    context.LineTo(g.EndPoint);
                    context.EndFigure(false);
                }
                return impl;
            }
            else if (geometry is RectangleGeometry)
            {
                var g = geometry as RectangleGeometry;

                var impl = AvaloniaLocator.Current.GetService<IPdfFactory>().PRI.CreateStreamGeometry();
                // Bounds of the rectangle geometry become one filled, closed figure going
                // clockwise from the top-left corner.
                var rect = g.Bounds;
                using (var context = new StreamGeometryContext(impl.Open()))
                {
                    context.BeginFigure(rect.TopLeft, true);
                    context.LineTo(rect.TopRight);
                    context.LineTo(rect.BottomRight);
                    context.LineTo(rect.BottomLeft);
                    context.EndFigure(true);
                }
                return impl;
            }
            else if (geometry is EllipseGeometry)
            {
                // https://stackoverflow.com/questions/1734745/how-to-create-circle-with-b%C3%A9zier-curves
                // https://stackoverflow.com/questions/13405322/drawing-a-curve-with-uiview/13405544#13405544 (In reverse - converting path to curve)

                var g = geometry as EllipseGeometry;

                var impl = AvaloniaLocator.Current.GetService<IPdfFactory>().PRI.CreateStreamGeometry();
                var rect = g.Bounds;
                using (var context = impl.Open())
                {
                    // Each quarter of the ellipse is one cubic Bézier whose control points lie
                    // ratio ≈ 0.5523 of the radius from the quarter's end points along the
                    // tangents. For a 100×50 rect at the origin, c=(50,25) and r=(50,25), so the
                    // first curve runs from (50,0) via (77.6,0) and (100,11.2) to (100,25).
                    double ratio = (Math.Sqrt(2) - 1) * 4 / 3;
                    var c = rect.Center;
                    var r = new Vector(rect.Width / 2, rect.Height / 2);
                    var minx = c.X - r.X;
                    var midxl = c.X - r.X * ratio;
                    var midx = c.X;
                    var midxr = c.X + r.X * ratio;
                    var maxx = c.X + r.X;
                    var miny = c.Y - r.Y;
                    var midyt = c.Y - r.Y * ratio;
                    var midy = c.Y;
                    var midyb = c.Y + r.Y * ratio;
                    var maxy = c.Y + r.Y;

                    // Curves go clockwise from the top middle through right, bottom and left, and
                    // back to the start point.
                    context.BeginFigure(new Point(midx, miny), true);
                    context.CubicBezierTo(new Point(midxr, miny), new Point(maxx, midyt), new Point(maxx, midy));
                    context.CubicBezierTo(new Point(maxx, midyb), new Point(midxr, maxy), new Point(midx, maxy));
                    context.CubicBezierTo(new Point(midxl, maxy), new Point(minx, midyb), new Point(minx, midy));
                    context.CubicBezierTo(new Point(minx, midyt), new Point(midxl, miny), new Point(midx, miny));
                    context.EndFigure(true);
                }
                return impl;
            }

            return null;
        }

        /// <summary>
        /// Non-Skia bitmaps are encoded into a memory stream and decoded again by the PDF factory,
        /// and the result is wrapped in a new reference that the caller owns and must dispose.
        /// </summary>
        private IRef<IBitmapImpl> ToSkiaImpl(IRef<IBitmapImpl> impl)
        {
            if (PdfPlatformHelper.Current.IsSkiaImpl(impl))
                return impl;

            using (var stream = new System.IO.MemoryStream())
            {
                impl.Item.Save(stream);
                // Save leaves the stream positioned at its end, so it is rewound before LoadBitmap
                // reads it.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                return RefCountable.Create(AvaloniaLocator.Current.GetService<IPdfFactory>().PRI.LoadBitmap(stream));
            }
        }

        /// <summary>
        /// Skia text is returned as is; anything else is passed to
        /// PdfPlatformHelper.CreateFromDirect2d.
        /// </summary>
        private IFormattedTextImpl ToSkiaImpl(IFormattedTextImpl text)
        {
            if (PdfPlatformHelper.Current.IsSkiaImpl(text))
                return text;

            return PdfPlatformHelper.Current.CreateFromDirect2d(text);
        }


        /// <summary>
        /// Draws a border box into finalSize, either as one stroked rounded rectangle or as filled
        /// geometries built from per-side thicknesses and per-corner radii.
        /// </summary>
        private class BorderRenderHelper
        {
      
            public static void Render(IDrawingContextImpl drawingContext, Size finalSize, Thickness borderThickness, CornerRadius cornerRadius, IBrush background, IBrush borderBrush)
            {

                // The simple path needs one thickness and one radius for all sides; with any
                // difference the geometry path below is used.
                if (borderThickness.IsUniform && cornerRadius.IsUniform)
                {
                    // The rectangle is inset by half the thickness because the pen is centred on
                    // the edge: for a 100×40 size and thickness 4 the rect is (2,2,96,36) and the
                    // stroke covers 0 to 100 by 0 to 40.
                    double borderDrawThickness = borderThickness.Top;
                    double borderDrawHalfThickness = borderDrawThickness * 0.5;

                    // A zero thickness draws the background only, with no pen, and the single
                    // TopLeft radius is used for both corner radii.
                    drawingContext.DrawRectangle(
                        background,
                        borderDrawThickness > 0 ? new Pen(borderBrush, borderDrawThickness) : null,
                        new RoundedRect(
                                new Rect(
                                    borderDrawHalfThickness,
                                    borderDrawHalfThickness,
                                    finalSize.Width - borderDrawThickness,
                                    finalSize.Height - borderDrawThickness),
                                cornerRadius.TopLeft, cornerRadius.TopLeft));
                }
                else
                {
                    var factory = AvaloniaLocator.Current.GetService<IPdfFactory>();

                    var backgroundRect = new Rect(finalSize);
                    // borderRect is the inner edge of the border, so its width and height are
                    // finalSize minus the left+right and top+bottom thicknesses.
                    var borderRect = backgroundRect.Deflate(borderThickness);

                    IStreamGeometryImpl backgroundGeometry = null;
                    BorderGeometryKeypoints backgroundGeometryKeypoints = null;
                    IStreamGeometryImpl borderGeometry = null;
                    // A rect with zero width or height gets no geometry, and its draw call below
                    // is skipped.
                    if (borderRect.Width != 0 && borderRect.Height != 0)
                    {
                        borderGeometry = factory.PRI.CreateStreamGeometry();
                        backgroundGeometryKeypoints = new BorderGeometryKeypoints(borderRect, borderThickness, cornerRadius, true);
                        using (var ctx = borderGeometry.Open())
                        {
                            CreateGeometry(ctx, borderRect,backgroundGeometryKeypoints);
                        }
                    }

                    // The outer geometry gets the outer outline as its first figure and, when
                    // there is an inner area, the inner outline as a second figure in the same
                    // geometry.
                    if (backgroundRect.Width != 0 && backgroundRect.Height != 0)
                    {
                        var geometryKeypoints = new BorderGeometryKeypoints(backgroundRect, borderThickness, cornerRadius, false);
                        backgroundGeometry = factory.PRI.CreateStreamGeometry();
                        using (var ctx = backgroundGeometry.Open())
                        {
                            CreateGeometry(ctx, backgroundRect, geometryKeypoints);
                            if(borderGeometry != null)
                            {
                                CreateGeometry(ctx, borderRect, backgroundGeometryKeypoints);
                            }
                        }
                    }

                    // The inner geometry is filled with the background brush first, then the outer
                    // geometry is filled with the border brush; both are drawn without a pen.
                    if (borderGeometry != null)
                    {
                        drawingContext.DrawGeometry(background, null, borderGeometry);
                    }

                    if (backgroundGeometry != null)
                    {
                        drawingContext.DrawGeometry(borderBrush, null, backgroundGeometry);
                    }
                    // Traces one closed figure clockwise: along the top, around the top-right
                    // corner, down the right, and so on. Each corner arc's radii are the distances
                    // between the rect corner and the two keypoints beside it, and a corner whose
                    // both distances are zero stays square.
                    void CreateGeometry(IStreamGeometryContextImpl context, Rect boundRect,  BorderGeometryKeypoints keypoints)
                    {
                        context.BeginFigure(keypoints.TopLeft, true);
                        context.LineTo(keypoints.TopRight);
                        // For the top-right corner, dx is how far TopRight lies left of the rect's
                        // right edge and dy how far RightTop lies below its top edge.
                        var dx = boundRect.TopRight.X - keypoints.TopRight.X;
                        var dy = keypoints.RightTop.Y - boundRect.TopRight.Y;
                        if (dx != 0 || dy != 0)
                        {
                            context.ArcTo(keypoints.RightTop, new Size(dx, dy), 0,
                                false, SweepDirection.Clockwise);
                        }

                        context.LineTo(keypoints.RightBottom);
                        dx = boundRect.BottomRight.X - keypoints.BottomRight.X;
                        dy = boundRect.BottomRight.Y - keypoints.RightBottom.Y;
                        if (dx != 0 || dy != 0)
                        {
                            context.ArcTo(keypoints.BottomRight,
                                new Size(dx, dy), 0, false, SweepDirection.Clockwise);
                        }

                        context.LineTo(keypoints.BottomLeft);
                        dx = keypoints.BottomLeft.X - boundRect.BottomLeft.X;
                        dy = boundRect.BottomLeft.Y - keypoints.LeftBottom.Y;
                        if (dx != 0 || dy != 0)
                        {
                            context.ArcTo(keypoints.LeftBottom,
                                new Size(dx, dy), 0, false, SweepDirection.Clockwise);
                        }

                        context.LineTo(keypoints.LeftTop);
                        dx = keypoints.TopLeft.X - boundRect.TopLeft.X;
                        dy = keypoints.LeftTop.Y - boundRect.TopLeft.Y;

                        if (dx != 0 || dy != 0)
                        {
                            context.ArcTo(keypoints.TopLeft, new Size(dx, dy),
                                0, false, SweepDirection.Clockwise);

                        }
                        context.EndFigure(true);
                    }
                }
            }
            /// <summary>
            /// Holds eight points, two per corner: one where the horizontal edge meets the corner
            /// curve and one where the vertical edge meets it, all in the coordinates of boundRect.
            /// </summary>
            private class BorderGeometryKeypoints
            {
                internal BorderGeometryKeypoints(Rect boundRect, Thickness borderThickness, CornerRadius cornerRadius, bool inner)
                {
                    var borderHalfLeft = 0.5 * borderThickness.Left;
                    var borderHalfTop = 0.5 * borderThickness.Top;
                    var borderHalfRight = 0.5 * borderThickness.Right;
                    var borderHalfBottom = 0.5 * borderThickness.Bottom;

                    double leftTopX;
                    double leftTopY;
                    double topLeftXres;
                    double topLeftYres;
                    double topRightXres;
                    double topRightYres;
                    double rightTopXres;
                    double rightTopYres;
                    double rightBottomXres;
                    double rightBottomYres;
                    double bottomRightXres;
                    double bottomRightYres;
                    double bottomLeftXres;
                    double bottomLeftYres;
                    double leftBottomXres;
                    double leftBottomYres;

                    // Inner points shrink each corner radius by half the adjacent thickness,
                    // clamped at 0; outer points grow it by half the thickness. For a TopLeft
                    // radius of 10 and a left thickness of 4, TopLeft.X is boundRect.X+8 when
                    // inner and boundRect.X+12 when outer.
                    if (inner)
                    {
                        leftTopX = Math.Max(0, cornerRadius.TopLeft - borderHalfTop) + boundRect.TopLeft.Y;
                        topLeftXres = Math.Max(0, cornerRadius.TopLeft - borderHalfLeft) + boundRect.TopLeft.X;
                        topRightXres = boundRect.Width - Math.Max(0, cornerRadius.TopRight - borderHalfTop) + boundRect.TopLeft.X;
                        rightTopYres = Math.Max(0, cornerRadius.TopRight - borderHalfRight) + boundRect.TopLeft.Y;
                        rightBottomYres = boundRect.Height - Math.Max(0, cornerRadius.BottomRight - borderHalfBottom) + boundRect.TopLeft.Y;
                        bottomRightXres = boundRect.Width - Math.Max(0, cornerRadius.BottomRight - borderHalfRight) + boundRect.TopLeft.X;
                        bottomLeftXres = Math.Max(0, cornerRadius.BottomLeft - borderHalfLeft) + boundRect.TopLeft.X;
                        leftBottomYres = boundRect.Height - Math.Max(0, cornerRadius.BottomLeft - borderHalfBottom) + boundRect.TopLeft.Y;
                    }
                    else
                    {
                        leftTopX = cornerRadius.TopLeft + borderHalfTop + boundRect.TopLeft.Y;
                        topLeftXres = cornerRadius.TopLeft + borderHalfLeft + boundRect.TopLeft.X;
                        topRightXres = boundRect.Width - (cornerRadius.TopRight + borderHalfRight) + boundRect.TopLeft.X;
                        rightTopYres = cornerRadius.TopRight + borderHalfTop + boundRect.TopLeft.Y;
                        rightBottomYres = boundRect.Height - (cornerRadius.BottomRight + borderHalfBottom) + boundRect.TopLeft.Y;
                        bottomRightXres = boundRect.Width - (cornerRadius.BottomRight + borderHalfRight) + boundRect.TopLeft.X;
                        bottomLeftXres = cornerRadius.BottomLeft + borderHalfLeft + boundRect.TopLeft.X;
                        leftBottomYres = boundRect.Height - (cornerRadius.BottomLeft + borderHalfBottom) + boundRect.TopLeft.Y;
                    }

                    // These coordinates lie on the rect's edges: each point sits on the side named
                    // first in its name, for example RightTop on the right edge.
                    leftTopY = boundRect.TopLeft.X;
                    topLeftYres = boundRect.TopLeft.Y;
                    topRightYres = boundRect.TopLeft.Y;
                    rightTopXres = boundRect.Width + boundRect.TopLeft.X;
                    rightBottomXres = boundRect.Width + boundRect.TopLeft.X;
                    bottomRightYres = boundRect.Height + boundRect.TopLeft.Y;
                    bottomLeftYres = boundRect.Height + boundRect.TopLeft.Y;
                    leftBottomXres = boundRect.TopLeft.X;

                    // LeftTop takes leftTopY as its X and leftTopX as its Y, so it sits on the
                    // left edge at the radius offset.
                    LeftTop = new Point(leftTopY, leftTopX);
                    TopLeft = new Point(topLeftXres, topLeftYres);
                    TopRight = new Point(topRightXres, topRightYres);
                    RightTop = new Point(rightTopXres, rightTopYres);
                    RightBottom = new Point(rightBottomXres, rightBottomYres);
                    BottomRight = new Point(bottomRightXres, bottomRightYres);
                    BottomLeft = new Point(bottomLeftXres, bottomLeftYres);
                    LeftBottom = new Point(leftBottomXres, leftBottomYres);

                    // correct points for case borderWidth > width
                    if (TopLeft.X > TopRight.X)
                    {
                        // total border thickness is bigger than width => we need to scale overall thickness to fit = width/thickness ratio
                        var scale = topLeftXres / (topLeftXres + topRightXres) * boundRect.Width;
                        // Both points on the top edge get the same X, so the top edge has zero
                        // length.
                        TopLeft = new Point(scale, TopLeft.Y);
                        TopRight = new Point(scale, TopRight.Y);
                    }

                    // correct points for case borderHeight > height
                    if (RightTop.Y > RightBottom.Y)
                    {
                        // total border thickness is bigger than height => we need to scale overall thickness to fit = height/thickness ratio
                        var scale = rightBottomYres / (rightTopYres + rightBottomYres) * boundRect.Height;
                        // Both points on the right edge get the same Y, so the right edge has zero
                        // length.
                        RightTop = new Point(RightTop.X, scale);
                        RightBottom = new Point(RightBottom.X, scale);
                    }

                    // Same treatment for the bottom edge when BottomRight lies left of BottomLeft:
                    // both get one shared X.
                    if (BottomRight.X < BottomLeft.X)
                    {

                        // total border thickness is bigger than width => we need to scale overall thickness to fit = width/thickness ratio
                        var scale = bottomLeftXres / (bottomLeftXres + bottomRightXres) * boundRect.Width;
                        BottomRight = new Point(scale, BottomRight.Y);
                        BottomLeft = new Point(scale, BottomLeft.Y);
                    }

                    // Same treatment for the left edge when LeftBottom lies above LeftTop: both
                    // get one shared Y.
                    if (LeftBottom.Y < LeftTop.Y)
                    {
                        // total border thickness is bigger than height => we need to scale overall thickness to fit = height/thickness ratio
                        var scale = leftTopX / (leftTopX + leftBottomYres) * boundRect.Height;
                        LeftBottom = new Point(LeftBottom.X, scale);
                        LeftTop = new Point(LeftTop.X, scale);
                    }
                }

                /// <summary>
                /// Gets the left top key point.
                /// </summary>
                internal Point LeftTop { get; }

                /// <summary>
                /// Gets the top left key point.
                /// </summary>
                internal Point TopLeft { get; }

                /// <summary>
                /// Gets the top right key point.
                /// </summary>
                internal Point TopRight { get; }

                /// <summary>
                /// Gets the right top key point.
                /// </summary>
                internal Point RightTop { get; }

                /// <summary>
                /// Gets the right bottom key point.
                /// </summary>
                internal Point RightBottom { get; }

                /// <summary>
                /// Gets the bottom right key point.
                /// </summary>
                internal Point BottomRight { get; }

                /// <summary>
                /// Gets the bottom left key point.
                /// </summary>
                internal Point BottomLeft { get; }

                /// <summary>
                /// Gets the left bottom key point.
                /// </summary>
                internal Point LeftBottom { get; }
            }
        }
    }
}
