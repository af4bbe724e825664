/*
 * Builds the leaderboards PDF in two steps: the grid data factory turns the rows, in the order of
 * the given column keys, into grid pages using the fixed height and column limits below, and the
 * base class's Save then writes those pages to the path, under the title and the team filter
 * selection.
 */
using System.Threading.Tasks;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.Printing;
using Pelberia.Common;

namespace TelvaRia.App.Services.Printing;

/// <summary>
/// Saves the leaderboards table as PDF pages under the team filter summary, like the tag reports.
/// </summary>
public class LeaderboardsPdfGenerationService : TagsPdfGenerationServiceBase, IPdfGenerationService<LeaderboardsPdfArgs>
{
    private const int LeaderboardsRowsTotalHeight = 1250;

    private const int LeaderboardsMaxColumns = 14;

    private readonly IPdfGridDataFactory<LeaderboardsRowViewModel> _gridDataFactory;

    public LeaderboardsPdfGenerationService(IPdfGridDataFactory<LeaderboardsRowViewModel> gridDataFactory,
                                            ITagsPdfBuildersFactory pdfBuildersFactory,
                                            IMessageBoxService messageBoxService)
        : base(pdfBuildersFactory, messageBoxService)
    {
        _gridDataFactory = gridDataFactory;
    }

    public async Task<bool> SaveToPdf(string title, LeaderboardsPdfArgs args, string path)
    {
        var pages = _gridDataFactory.GetGridPages(args.LeaderboardsRows, args.OrderedColumnKeys, LeaderboardsRowsTotalHeight, LeaderboardsMaxColumns);
        // The result is the one Save returns for the whole document; no pages are written directly
        // here.
        return await Save(title, path, args.TeamFilterSelection, pages);
    }
}
