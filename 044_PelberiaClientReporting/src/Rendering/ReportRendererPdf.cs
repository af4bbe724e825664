using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace Pelberia.Client.Reporting.Rendering;

/// <summary>
/// Writes a composed report to a PDF file.
/// </summary>
public class ReportRendererPdf
{
    private readonly IDocument _document;

    public ReportRendererPdf(IDocument document)
    {
        _document = document;
    }

    public void Generate(string filePath) => _document.GeneratePdf(filePath);
}
