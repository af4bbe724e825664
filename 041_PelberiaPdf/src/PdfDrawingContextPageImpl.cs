/*
 * Turns one SKDocument page into an Avalonia DrawingContext. The constructor begins a page of the
 * requested size, wraps its Skia canvas, and builds a PlatformDrawingContext through reflection.
 * Render paints a visual through ImmediateRenderer's Render, and Dispose ends the page. The
 * reflection lookups run in the type initializer, so if the named Avalonia type or the single
 * matching member is not found, the first use of this class fails.
 */
using System;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Media;
using Avalonia.Skia.Helpers;
using SkiaSharp;
using Avalonia.Platform;
using Avalonia.Rendering;
using Avalonia.Skia;

namespace Pelberia.Pdf;

internal sealed class PdfDrawingContextPageImpl : IPdfDrawingContextImpl
{
    // Reflection Helpers

    private static readonly string AvaloniaBaseAssembly = Assembly.GetAssembly(typeof(DrawingContext)).FullName;

    /// <summary>
    /// Resolves a type by its full name inside the assembly that defines DrawingContext.
    /// </summary>
    private static Type GetAvaloniaBaseType(string name) => Type.GetType(name + ", " + AvaloniaBaseAssembly);

    private static readonly ConstructorInfo _drawingContextConstr = GetAvaloniaBaseType("Avalonia.Media.PlatformDrawingContext").GetConstructors().Single();

    /// <summary>
    /// Selects the one public Render method on ImmediateRenderer that takes two parameters. It is
    /// called with a null target, passing the context and the visual.
    /// </summary>
    private static readonly MethodInfo _immediateRendererRenderMethod =
        GetAvaloniaBaseType("Avalonia.Rendering.ImmediateRenderer").GetMethods().Single(x => (x.Name == "Render") && (x.GetParameters().Length == 2));

    private readonly SKDocument _document;

    /// <summary>
    /// Defaults to 96 DPI for the Skia canvas wrapper.
    /// </summary>
    public PdfDrawingContextPageImpl(int page, Size size, SKDocument document)
        : this(page, size, 96.0, document)
    {
    }

    public PdfDrawingContextPageImpl(int page, Size size, double dpi, SKDocument document)
    {
        PageIndex = page;
        PageSize = size;
        _document = document;

        // Fractional sizes round up; for example, 1050.2 by 1485 begins a 1051 by 1485 page.
        var pixelSize = new PixelSize(
            (int)Math.Ceiling(size.Width),
            (int)Math.Ceiling(size.Height));

        Canvas = document.BeginPage(pixelSize.Width, pixelSize.Height);

        var d = DrawingContextHelper.WrapSkiaCanvas(Canvas, new Vector(dpi, dpi));

        DrawingContext = (DrawingContext)_drawingContextConstr.Invoke(new object[] { d, true });
    }

    public Size PageSize { get; }

    public int PageIndex { get; }

    public SKCanvas Canvas { get; }

    public DrawingContext DrawingContext { get; }

    public void Render(Visual control)
    {
        // The reflected method is invoked with a null target, so it must stay static.
        _immediateRendererRenderMethod.Invoke(null, new object[] { DrawingContext, control });
    }

    public void Dispose()
    {
        // The drawing context is disposed while the page's canvas is still valid, then the page
        // ends. Dispose only once, because a second call would end another page.
        DrawingContext.Dispose();
        _document.EndPage();
        Canvas.Dispose();
    }

    public void DrawLinkDestinationAnnotation(Rect rect, string value)
    {
        Canvas.DrawLinkDestinationAnnotation(rect.ToSKRect(), value);
    }

    public void DrawNamedDestinationAnnotation(Point point, string value)
    {
        Canvas.DrawNamedDestinationAnnotation(point.ToSKPoint(), value);
    }
}
