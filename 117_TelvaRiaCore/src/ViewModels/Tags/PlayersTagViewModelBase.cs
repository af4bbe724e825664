/*
 * Base for tag view models that list players from a team-dependent filter. Before each load it
 * decides whether a team column is shown, then leaves the loading itself to the team-sourced base.
 */
using ReactiveUI;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Games;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.Tags;

public abstract class PlayersTagViewModelBase<TFilterModel> : TeamSourcedTagsViewModelBase<TFilterModel, Player>
	where TFilterModel : ITeamDependentDataFilter, ICloneableFilter<TFilterModel>, new()
{
    private bool _isTeamColumnVisible;

    protected PlayersTagViewModelBase(IApplicationStateProvider appStateProvider,
                                      IAppliedFilterStateProvider appliedFilterStateProvider,
                                      ITagsStateProvider tagsStateProvider,
                                      IFilterFacetsService filterFacetsService,
                                      IDataFiltersFactory dataFiltersFactory,
                                      TagViewType tagViewType)
        : base(appStateProvider,
               appliedFilterStateProvider,
               tagsStateProvider,
               filterFacetsService,
               tagViewType,
               dataFiltersFactory)
    {
    }

    public bool IsTeamColumnVisible
    {
        get => _isTeamColumnVisible;
        private set => this.RaiseAndSetIfChanged(ref _isTeamColumnVisible, value);
    }

    protected abstract bool IsOffensive { get; }

    protected override bool CanLoadData(TeamFilter teamFilter)
    {
        // A null filter makes the comparison null rather than false, so it is rejected just like
        // an empty filter.
        return base.CanLoadData() && teamFilter?.IsEmpty == false;
    }

    protected override Task LoadData(TeamFilter teamFilter)
    {
        // The column is shown when the filter side matches the tag side. An offensive tag with a
        // defensive filter shows it, and an offensive tag with an offensive filter hides it.
        IsTeamColumnVisible = teamFilter.Defensive ? IsOffensive : !IsOffensive;

        return base.LoadData(teamFilter);
    }
}
