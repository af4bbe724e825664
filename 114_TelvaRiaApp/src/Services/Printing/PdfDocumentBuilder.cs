/*
 * Writes a PDF one page at a time by drawing Avalonia visuals onto each new page's drawing context
 * through the rendering service. CreateDocument must run before PageCount or either AddPage
 * overload, because they all read the document field that it sets. Each method returns the
 * builder, so calls can be chained. Disposing the builder disposes the document if one was
 * created.
 */
using Avalonia.Media;
using TelvaRia.App.Extensions;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public class PdfDocumentBuilder : IPdfDocumentBuilder, IDisposable
{
    private readonly IPdfFactory _pdfFactory;
    private readonly IPdfRenderingService _renderingService;
    private readonly PdfDocumentSettings _settings;

    private IPdfDocument _document;

    public PdfDocumentBuilder(IPdfFactory pdfFactory, IPdfRenderingService renderingService, PdfDocumentSettings settings)
    {
        _pdfFactory = pdfFactory;
        _renderingService = renderingService;
        _settings = settings;
    }

    #region IPdfDocumentBuilder

    public void Dispose()
    {
        _document?.Dispose();
    }

    public int PageCount => _document.PageCount;

    public PdfDocumentBuilder CreateDocument(string path, PdfDocumentSettings settings, PdfDocumentMetadata metadata)
    {
        _document = _pdfFactory.CreateDocument(path, settings, metadata);
        return this;
    }

    public PdfDocumentBuilder AddPage(PdfRenderablePage renderablePage, PdfDocumentSettings settings = null)
    {
        // Settings passed to this call apply only to this page's size; otherwise the constructor's
        // settings are used.
        settings = settings ?? _settings;
        // The page's drawing context is disposed when the method returns, after every item has
        // been drawn on it.
        using var drawingContextImpl = _document.AddPage(settings.PageSize);
        var drawingContext = drawingContextImpl.DrawingContext;

        foreach (var r in renderablePage.RenderableItems)
        {
            // Items are rendered one by one, each as a one-element array with its own direction,
            // offset, scale and margin.
            _renderingService.RenderUIStacked(drawingContext, new[] { r.Visual }, r.Horizontal, r.StartOffset, r.Scale, r.Margin);
        }

        return this;
    }

    public PdfDocumentBuilder AddPage(Avalonia.Controls.Control pageContent, PdfDocumentSettings settings = null)
    {
        settings = settings ?? _settings;
        using var drawingContextImpl = _document.AddPage(settings.PageSize);
        var drawingContext = drawingContextImpl.DrawingContext;
        _renderingService.Render(pageContent, drawingContext);
        
        return this;
    }

    #endregion
}
