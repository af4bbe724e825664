/*
 * Supplies the filtering area's view models: data filter selection, tagging, leaderboards filter,
 * filtration summary, and tools and filters.
 */
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.ToolsAndFilters;

namespace TelvaRia.Core.ViewModels.Filters;

public interface IFiltersViewModelFactory
{
    DataFiltersSelectionViewModel GetDataFiltersSelectionViewModel();

    TaggingViewModel GetTaggingViewModel();

    LeaderboardsFilterViewModel GetLeaderboardsFilterViewModel();

    IFiltrationSummaryViewModel GetFiltrationSummaryViewModel();

    IToolsAndFiltersViewModel GetToolsAndFiltersViewModel();
}
