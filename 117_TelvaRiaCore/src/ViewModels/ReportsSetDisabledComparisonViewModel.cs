/*
 * Inert comparison implementation: it reports unavailable, has no comparison, false toggles, zero
 * counts and null summaries, and ignores every setter and call. Because the enabled PopulateWith
 * returns early on an unavailable source, copying from this never overwrites state.
 */
using TelvaRia.Model.DataFilters.Games;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

public class ReportsSetDisabledComparisonViewModel : ViewModelBase<GamesComparisonFilter>, IReportsSetComparisonViewModel
{
    public bool IsAvailable => false;

    public bool HasComparison => false;

    public bool ShowColors
    {
        get => false;
        set {}
    }

    public bool ShowComparisonRow
    {
        get => false;
        set {}
    }

    public int MainGamesCount => 0;

    public int SubGamesCount => 0;

    public string? MainGamesSummary => null;

    public string? SubGamesSummary => null;

    public void Update(GamesComparisonFilter filter)
    {}

    public void Clear()
    {}

    public void PopulateWith(IReportsSetComparisonViewModel source)
    {}
}
