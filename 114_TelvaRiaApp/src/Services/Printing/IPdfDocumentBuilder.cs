/*
 * Disposable base PDF document builder that creates a document at a path and adds pages from
 * renderable pages or Avalonia controls. Each added page can take optional settings, and the
 * builder exposes a page count. Every add method returns the concrete PdfDocumentBuilder.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public interface IPdfDocumentBuilder : IDisposable
{
    int PageCount { get; }
    PdfDocumentBuilder CreateDocument(string path, PdfDocumentSettings settings, PdfDocumentMetadata metadata);
    PdfDocumentBuilder AddPage(PdfRenderablePage renderablePage, PdfDocumentSettings? settings = null);
    PdfDocumentBuilder AddPage(Control pageContent, PdfDocumentSettings? settings = null);
}
