/*
 * Presents an Avalonia Skia drawing context whose work is all done by an inner context created by
 * PdfPlatformHelper.Current from the same CreateInfo. Each property and method hands its arguments
 * straight to that inner context and returns its result unchanged, so the inner context holds all
 * canvas, transform, clip and opacity state. The only state kept here is the reference to the
 * inner context, which is set once at construction.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Skia;
using Avalonia.Utilities;
using SkiaSharp;

namespace Pelberia.Pdf;
    internal class WrapperSkiaDrawingContextImpl : ISkiaDrawingContextImpl
    {
        /// <summary>
        /// Assigned only in the constructor; every member below reads it, so it must be set before
        /// any drawing call.
        /// </summary>
        ISkiaDrawingContextImpl _impl;

        /// <summary>
        /// Which concrete context is produced, and how createInfo is used, is decided by
        /// PdfPlatformHelper.Current at the moment of construction.
        /// </summary>
        public WrapperSkiaDrawingContextImpl(DrawingContextImpl.CreateInfo createInfo)
        {
            _impl = PdfPlatformHelper.Current.CreateDrawingContext(createInfo);
        }

        /// <summary>
        /// The Skia handles come straight from the inner context, so code drawing on SkCanvas and
        /// code calling the methods below write to the same canvas.
        /// </summary>
        public SKCanvas SkCanvas => _impl.SkCanvas;

        public SkiaSharp.GRContext GrContext => _impl.GrContext;

        public SKSurface SkSurface => _impl.SkSurface;

        public double CurrentOpacity => _impl.CurrentOpacity;

        /// <summary>
        /// Both get and set go through the inner context, so a transform set here is the one later
        /// draw calls use.
        /// </summary>
        public Matrix Transform { get => ((IDrawingContextImpl)_impl).Transform; set => ((IDrawingContextImpl)_impl).Transform = value; }

        public void Clear(Avalonia.Media.Color color)
        {
            ((IDrawingContextImpl)_impl).Clear(color);
        }

        public IDrawingContextLayerImpl CreateLayer(Avalonia.Size size)
        {
            // The layer is created by the inner context and returned as is, not wrapped, so
            // drawing on it bypasses this class.
            return ((IDrawingContextImpl)_impl).CreateLayer(size);
        }

        public void Custom(Avalonia.Rendering.SceneGraph.ICustomDrawOperation custom)
        {
            ((IDrawingContextImpl)_impl).Custom(custom);
        }

        /// <summary>
        /// Disposing the wrapper disposes the inner context it owns, so neither should be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            ((IDrawingContextImpl)_impl).Dispose();
        }

        public void DrawGeometry(Avalonia.Media.IBrush? brush, Avalonia.Media.IPen? pen, IGeometryImpl geometry)
        {
            ((IDrawingContextImpl)_impl).DrawGeometry(brush, pen, geometry);
        }

        public void DrawGlyphRun(Avalonia.Media.IBrush? foreground, Avalonia.Media.GlyphRun glyphRun)
        {
            ((IDrawingContextImpl)_impl).DrawGlyphRun(foreground, glyphRun);
        }

        /// <summary>
        /// The default interpolation mode is passed on explicitly, so the inner context receives
        /// either the caller's mode or this default.
        /// </summary>
        public void DrawBitmap(IRef<IBitmapImpl> source, double opacity, Avalonia.Rect sourceRect, Avalonia.Rect destRect, Avalonia.Visuals.Media.Imaging.BitmapInterpolationMode bitmapInterpolationMode = Avalonia.Visuals.Media.Imaging.BitmapInterpolationMode.Default)
        {
            ((IDrawingContextImpl)_impl).DrawBitmap(source, opacity, sourceRect, destRect, bitmapInterpolationMode);
        }

        public void DrawBitmap(IRef<IBitmapImpl> source, Avalonia.Media.IBrush opacityMask, Avalonia.Rect opacityMaskRect, Avalonia.Rect destRect)
        {
            ((IDrawingContextImpl)_impl).DrawBitmap(source, opacityMask, opacityMaskRect, destRect);
        }

        public void DrawLine(Avalonia.Media.IPen? pen, Avalonia.Point p1, Avalonia.Point p2)
        {
            ((IDrawingContextImpl)_impl).DrawLine(pen, p1, p2);
        }

        public void DrawRectangle(Avalonia.Media.IBrush? brush, Avalonia.Media.IPen? pen, Avalonia.RoundedRect rect, Avalonia.Media.BoxShadows boxShadow = default)
        {
            ((IDrawingContextImpl)_impl).DrawRectangle(brush, pen, rect, boxShadow);
        }

        public void DrawEllipse(Avalonia.Media.IBrush? brush, Avalonia.Media.IPen? pen, Avalonia.Rect rect)
        {
            ((IDrawingContextImpl)_impl).DrawEllipse(brush, pen, rect);
        }

        public void DrawText(Avalonia.Media.IBrush? foreground, Avalonia.Point origin, IFormattedTextImpl text)
        {
            ((IDrawingContextImpl)_impl).DrawText(foreground, origin, text);
        }

        /// <summary>
        /// Pop calls are forwarded without any checks, so each must match an earlier PushClip on
        /// this wrapper, since both act on the inner context's single clip stack.
        /// </summary>
        public void PopClip()
        {
            ((IDrawingContextImpl)_impl).PopClip();
        }

        public void PopGeometryClip()
        {
            ((IDrawingContextImpl)_impl).PopGeometryClip();
        }

        public void PopOpacity()
        {
            ((IDrawingContextImpl)_impl).PopOpacity();
        }

        public void PopOpacityMask()
        {
            ((IDrawingContextImpl)_impl).PopOpacityMask();
        }

        public void PushClip(Avalonia.Rect clip)
        {
            ((IDrawingContextImpl)_impl).PushClip(clip);
        }

        public void PushClip(Avalonia.RoundedRect clip)
        {
            ((IDrawingContextImpl)_impl).PushClip(clip);
        }

        public void PushGeometryClip(IGeometryImpl clip)
        {
            ((IDrawingContextImpl)_impl).PushGeometryClip(clip);
        }

        /// <summary>
        /// Forwarded as given; the inner context combines the value with its current opacity, which
        /// CurrentOpacity then reports.
        /// </summary>
        public void PushOpacity(double opacity)
        {
            ((IDrawingContextImpl)_impl).PushOpacity(opacity);
        }

        public void PushOpacityMask(Avalonia.Media.IBrush mask, Avalonia.Rect bounds)
        {
            ((IDrawingContextImpl)_impl).PushOpacityMask(mask, bounds);
        }

        /// <summary>
        /// Pairs with PopBitmapBlendMode below; both are forwarded, so nesting works as the inner
        /// context defines it.
        /// </summary>
        public void PushBitmapBlendMode(Avalonia.Visuals.Media.Imaging.BitmapBlendingMode blendingMode)
        {
            ((IDrawingContextImpl)_impl).PushBitmapBlendMode(blendingMode);
        }

        public void PopBitmapBlendMode()
        {
            ((IDrawingContextImpl)_impl).PopBitmapBlendMode();
        }
    }
