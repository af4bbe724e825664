using System.Linq;
using Avalonia.Layout;

namespace TelvaRia.App.Services.Printing;

/// <summary>
/// Frames a multi-game report page: the title header first, then the page's content, then the
/// page-number footer last (bottom-aligned, so the page layout puts it at the foot of the page).
/// </summary>
public class MultigamePdfPageBuilder : IMultigamePdfPageBuilder
{
    private readonly IMultigamePdfControlsFactory _controlsFactory;
    private string _title;

    public MultigamePdfPageBuilder(IMultigamePdfControlsFactory controlsFactory)
    {
        _controlsFactory = controlsFactory;
    }

    public IMultigamePdfPageBuilder WithTitle(string printTitle)
    {
        _title = printTitle;
        return this;
    }

    public PdfRenderablePage BuildPage(string pageNumberingLabel, params PdfRenderableItem[] renderableContent)
    {
        var header = _controlsFactory.GetHeader(_title);
        header.VerticalAlignment = VerticalAlignment.Top;
        var footer = _controlsFactory.GetFooter(pageNumberingLabel);
        footer.VerticalAlignment = VerticalAlignment.Bottom;

        return PdfRenderablePage.Create(renderableContent
            .Prepend(PdfRenderableItem.Create(header))
            .Append(PdfRenderableItem.Create(footer))
            .ToArray());
    }
}
