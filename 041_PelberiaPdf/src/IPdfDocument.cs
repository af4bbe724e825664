/*
 * Contract for writing a PDF page by page: AddPage returns a disposable per-page context exposing
 * both a SkiaSharp canvas and an Avalonia DrawingContext, plus link and named-destination
 * annotations.
 */
using System;
using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using SkiaSharp;

namespace Pelberia.Pdf;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
public interface IPdfDocument : IDisposable
{
    public PdfDocumentSettings Settings { get; }

    public PdfDocumentMetadata Metadata { get; }

    public int PageCount { get; }

    public IPdfDrawingContextImpl AddPage(Size pageSize = default(Size));
}

public interface IPdfDrawingContextImpl : IDisposable
{
    public Size PageSize { get; }

    public int PageIndex { get; }

    public SKCanvas Canvas { get; }

    public DrawingContext DrawingContext { get; }

    public void Render(Avalonia.Visual control);

    /// <summary>
    /// Links cover a rectangular area, while named destinations are anchored at a single point.
    /// </summary>
    public void DrawLinkDestinationAnnotation(Rect rect, string value);

    public void DrawNamedDestinationAnnotation(Point point, string value);
}
