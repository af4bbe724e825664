/*
 * Builds a PDF document with one page per titled drawing, in collection order. Each page gets the
 * shared header with its own title, the drawing as content, and the footer. The document title is
 * the first drawing's title, and the file name is fixed at construction.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Editor.ViewModel.Services.Reporting.QuestPdfExtensions;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

public class SequentialCustomDrawingComposer : ReportComposerBase
{
    private readonly IReadOnlyCollection<(string Title, SKPicture Picture)> _drawings;
    private readonly string _fileName;
    private readonly string _reportMiniTitle;
    private readonly string _upperLeftHeader;

    public SequentialCustomDrawingComposer(IReadOnlyCollection<(string Title, SKPicture Picture)> drawings, string reportMiniTitle,
        string fileName, string upperLeftHeader)
    {
        _drawings = drawings;
        _reportMiniTitle = reportMiniTitle;
        _fileName = fileName;
        _upperLeftHeader = upperLeftHeader;
        // First() throws on an empty collection, so at least one drawing is required.
        Title = drawings.First().Title;
    }

    public override void Compose(IDocumentContainer container)
    {
        foreach (var (title, picture) in _drawings)
        {
            container.Page(page =>
            {
                SetPageProperties(page);
                AddPageHeader(page, title, _reportMiniTitle, _upperLeftHeader);
                page.Content().DrawSkiaPicture(picture);
                AddPageFooter(page);
            });
        }
    }

    public override string GetFileName()
    {
        return _fileName;
    }
}
