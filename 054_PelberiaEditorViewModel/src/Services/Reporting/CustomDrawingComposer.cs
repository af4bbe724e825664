using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Editor.ViewModel.Services.Reporting.QuestPdfExtensions;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

/// <summary>
/// Puts one drawing on a single page, with the same header and footer layout as the sequential
/// composer.
/// </summary>
public class CustomDrawingComposer : ReportComposerBase
{
    private readonly SKPicture _picture;
    private readonly string _reportMiniTitle;
    private readonly string _fileName;
    private readonly string _description;

    public CustomDrawingComposer(SKPicture picture, string title, string reportMiniTitle, string fileName, string description)
    {
        _picture = picture;
        _reportMiniTitle = reportMiniTitle;
        _fileName = fileName;
        _description = description;
        Title = title;
    }

    public override void Compose(IDocumentContainer container)
    {
        container.Page(page =>
        {
            SetPageProperties(page);
            AddPageHeader(page, Title, _reportMiniTitle, _description);
            page.Content().DrawSkiaPicture(_picture);
            AddPageFooter(page);
        });
    }

    public override string GetFileName()
    {
        return _fileName;
    }
}
