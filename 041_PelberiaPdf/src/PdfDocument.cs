/*
 * Writes a multi-page PDF file through SkiaSharp. The constructor opens the output stream and an
 * SKDocument. Each AddPage call returns a page context that draws into that shared document.
 * Dispose closes the document before releasing the stream it writes to.
 */
using System.IO;
using SkiaSharp;

namespace Pelberia.Pdf;

internal class PdfDocument : IPdfDocument
{
    private readonly SKWStream _fileStream;
    private readonly SKDocument _document;

    public PdfDocumentMetadata Metadata { get; }
    public PdfDocumentSettings Settings { get; }
    public int PageCount { get; private set; } = 0;

    public PdfDocument(string path, PdfDocumentSettings settings, PdfDocumentMetadata metadata)
    {
        Settings = settings ?? PdfDocumentSettings.Default;
        Metadata = metadata;
        // The file is opened as a text writer only to reach its underlying stream, and the Skia
        // wrapper is told to dispose that stream itself.
        _fileStream = new SKManagedWStream(File.CreateText(path).BaseStream, true);

        // With metadata, the document records the author, dates and other fields together with the
        // raster DPI; without metadata, only the DPI is set.
        if (Metadata != null)
        {
            var skMetadata = new SKDocumentPdfMetadata()
            {
                Author = Metadata.Author,
                Creation = Metadata.Creation,
                Creator = metadata.Creator,
                Keywords = metadata.Keywords,
                Modified = metadata.Modified,
                Producer = metadata.Producer,
                Subject = metadata.Subject,
                Title = metadata.Title,
                RasterDpi = Settings.DPI
            };
            _document = SKDocument.CreatePdf(_fileStream, skMetadata);
        }
        else
            _document = SKDocument.CreatePdf(_fileStream, Settings.DPI);
    }

    /// <summary>
    /// Close finishes writing the PDF, so it has to run while the stream is still open; the stream
    /// is disposed last.
    /// </summary>
    public void Dispose()
    {
        _document.Close();
        _document.Dispose();
        _fileStream.Dispose();
    }

    public IPdfDrawingContextImpl AddPage(Avalonia.Size pageSize)
    {
        var page = PageCount + 1;
        PageCount = page;
        // A default (zero by zero) size falls back to the settings' page size. Page numbers start
        // at 1, because the count is raised before use.
        return new PdfDrawingContextPageImpl(page, pageSize == default ? Settings.PageSize : pageSize, _document);
    }
}
