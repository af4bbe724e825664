using Avalonia.Controls;
using TelvaRia.App.Views.Printing.Multigame;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.Printing.Multigame;

namespace TelvaRia.App.Services.Printing;

/// <summary>
/// The print controls of the multi-game report: the shared header, team summary and footer, and
/// the filtering summary page over the current filters and team selection.
/// </summary>
public class MultigamePdfControlsFactory : PdfControlsFactory, IMultigamePdfControlsFactory
{
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private readonly ITeamFilterSelectionProvider _teamFilterSelectionProvider;

    public MultigamePdfControlsFactory(ITagReportsStateProvider tagReportsStateProvider, ITeamFilterSelectionProvider teamFilterSelectionProvider)
    {
        _tagReportsStateProvider = tagReportsStateProvider;
        _teamFilterSelectionProvider = teamFilterSelectionProvider;
    }

    public Control GetFilteringSummary()
    {
        var dataContext = new FilteringSummaryViewModel(_tagReportsStateProvider)
        {
            TeamFilteringSummary = _teamFilterSelectionProvider.GetFilterSelection()
        };
        return new FilteringSummaryPage { DataContext = dataContext };
    }
}
