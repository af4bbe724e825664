using System.Linq;
using Avalonia;
using Avalonia.Layout;
using TelvaRia.App.Extensions;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

/// <summary>
/// Writes the multi-game report: each page is framed by the page builder (title header, content,
/// footer) and laid out at the page size before it is drawn. Content placed at the origin goes
/// under the header; the footer, aligned to the bottom, is laid out at the foot of the page and
/// drawn there with no further offset.
/// </summary>
public class MultigamePdfDocumentBuilder : PdfDocumentBuilder, IMultigamePdfDocumentBuilder
{
    private readonly IMultigamePdfPageBuilder _pageBuilder;
    private readonly IMultigamePdfPageContentFactory _contentFactory;
    private string _title;

    public MultigamePdfDocumentBuilder(
        IPdfFactory pdfFactory,
        IPdfRenderingService renderingService,
        PdfDocumentSettings settings,
        IMultigamePdfPageBuilder pageBuilder,
        IMultigamePdfPageContentFactory contentFactory)
        : base(pdfFactory, renderingService, settings)
    {
        _pageBuilder = pageBuilder;
        _contentFactory = contentFactory;
    }

    IMultigamePdfDocumentBuilder IMultigamePdfDocumentBuilder.CreateDocument(string path, PdfDocumentSettings settings, PdfDocumentMetadata metadata)
    {
        CreateDocument(path, settings, metadata);
        return this;
    }

    public IMultigamePdfDocumentBuilder WithTitle(string title)
    {
        _title = title;
        return this;
    }

    public IMultigamePdfDocumentBuilder AddFilteringSummaryPage(Size pageSize, string pageNumberingLabel) =>
        AddFramedPage(pageSize, pageNumberingLabel, _title, _contentFactory.CreateFilteringSummaryPageContent());

    public IMultigamePdfDocumentBuilder AddHeatMapPage(Visual heatMap, Size pageSize, string pageNumberingLabel) =>
        AddFramedPage(pageSize, pageNumberingLabel, _title, _contentFactory.CreateHeatMapPageContent(heatMap, pageSize));

    public IMultigamePdfDocumentBuilder AddShootingZones11Page(Visual heatMap, Size pageSize, string pageNumberingLabel) =>
        AddFramedPage(pageSize, pageNumberingLabel, _title, _contentFactory.CreateShootingZonesPageContent(heatMap, pageSize, MultigameZonesOption.Zones11));

    public IMultigamePdfDocumentBuilder AddShootingZones16Page(Visual heatMap, Size pageSize, string pageNumberingLabel) =>
        AddFramedPage(pageSize, pageNumberingLabel, _title, _contentFactory.CreateShootingZonesPageContent(heatMap, pageSize, MultigameZonesOption.Zones16));

    public IMultigamePdfDocumentBuilder AddShootingZones40Page(Visual heatMap, Size pageSize, string pageNumberingLabel) =>
        AddFramedPage(pageSize, pageNumberingLabel, _title, _contentFactory.CreateShootingZonesPageContent(heatMap, pageSize, MultigameZonesOption.Zones40));

    public IMultigamePdfDocumentBuilder AddShotsMapPage(Visual heatMap, Size pageSize, string pageNumberingLabel) =>
        AddFramedPage(pageSize, pageNumberingLabel, _title, _contentFactory.CreateShotsMapPageContent(heatMap, pageSize));

    /// <summary>
    /// One page per table page of the promise, each under the given title; the promise's page
    /// numbering must be set before this call, since the labels are read here.
    /// </summary>
    public IMultigamePdfDocumentBuilder AddDataTablePages(PagePrintPromise dataPagesPromise, Size pageSize, string title)
    {
        foreach (var page in dataPagesPromise.GetPagesContexts().Pages)
        {
            AddFramedPage(pageSize, page.PageNumberingLabel, title, page.PageControl.ToRenderableItem());
        }

        return this;
    }

    private IMultigamePdfDocumentBuilder AddFramedPage(Size pageSize, string pageNumberingLabel, string title, params PdfRenderableItem[] content)
    {
        var page = _pageBuilder.WithTitle(title).BuildPage(pageNumberingLabel, content);
        var items = page.RenderableItems;

        using (PdfRenderingServiceExtensions.SetLayout(pageSize, page))
        {
            var header = items.First();
            var headerBottom = ((Layoutable)header.Visual).DesiredSize.Height;
            foreach (var item in items.Skip(1).Take(items.Length - 2).Where(i => i.StartOffset == default))
            {
                item.StartOffset = new Point(0, headerBottom);
            }

            AddPage(page, new PdfDocumentSettings { PageSize = pageSize });
        }

        return this;
    }
}
