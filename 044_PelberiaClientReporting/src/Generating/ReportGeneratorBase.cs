/*
 * Base for report generators as QuestPDF documents: subclasses supply Compose and the file name,
 * read the shared page settings, and all share metadata with a raster DPI of 96.
 */
using QuestPDF.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
namespace Pelberia.Client.Reporting.Generating;

public abstract class ReportGeneratorBase : IDocument
{
    public abstract void Compose(IDocumentContainer container);
    public abstract string GetFileName();

    public string Title { get; set; }
    public bool IsLandscape { get; set; }
    public PageSize PaperSize { get; set; } = PageSizes.A4;

    public DocumentMetadata GetMetadata()
    {
        var metadata = DocumentMetadata.Default;

        // The DPI sets the resolution used when content is rasterized.
        metadata.RasterDpi = 96;

        return metadata;
    }
}
