/*
 * Builds a tag report PDF: the grid data factory turns the report rows and ordered column keys
 * into page contexts under a fixed height budget and column limit, then the base Save adds the
 * title and team filter header and writes the file, returning its bool result.
 */
using System.Threading.Tasks;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Printing;
using Pelberia.Common;

namespace TelvaRia.App.Services.Printing;

public class ReportPdfGenerationService : TagsPdfGenerationServiceBase, IPdfGenerationService<TagReportPdfArgs>
{
    public ReportPdfGenerationService(IPdfGridDataFactory<TagReportLineViewModel> gridDataFactory,
                                      ITagsPdfBuildersFactory pdfBuildersFactory,
                                      IMessageBoxService messageBoxService)
        : base(pdfBuildersFactory, messageBoxService)
    {
        _gridDataFactory = gridDataFactory;
    }

    /// <summary>
    /// Passed to GetGridPages together with the rows and ordered keys.
    /// </summary>
    private const int TagRowsTotalHeight = 1250;
    private const int TagReportMaxColumns = 14;

    private readonly IPdfGridDataFactory<TagReportLineViewModel> _gridDataFactory;

    public async Task<bool> SaveToPdf(string title, TagReportPdfArgs tagReportsPdfArgs, string path)
    {
        var tagReportTables = _gridDataFactory.GetGridPages(tagReportsPdfArgs.ReportRows, tagReportsPdfArgs.OrderedColumnKeys, TagRowsTotalHeight, TagReportMaxColumns);

        return await Save(title, path, tagReportsPdfArgs.TeamFilterSelection, tagReportTables);
    }
}
