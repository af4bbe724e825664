using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Core.ViewModels.Filters;

/// <summary>
/// The team side of a team-sourced filter: its options come from the applied team filter, so a new
/// team drops them (they load again for that team) and the filter is enabled only for a valid team.
/// </summary>
public abstract partial class TeamSourcedFilterViewModelBase<TFilter>
{
    public override async Task OnNavigatedTo(ICompositeFilter compositeFilter)
    {
        await base.OnNavigatedTo(compositeFilter);

        var teamFilter = compositeFilter.GetChildFilter<TeamFilter>();
        RefreshIsEnabled(teamFilter);

        // Edit begins before data loads, so loaded options fall inside the edit session.
        ModelBeginEdit();

        if (IsEnabled)
        {
            await LoadDataIfPossible(teamFilter);
        }
    }

    public override void SaveFilterSelection(DataFiltersSelectionState filtersState, ICompositeFilter compositeFilter)
    {
        Model.Save(filtersState);
    }

    protected virtual async Task OnFilterStateChanged(TeamFilter filter)
    {
        RefreshIsEnabled(filter);

        // Options of the previous team no longer apply; an open panel loads the new team's ones.
        Model.CreateFacets(Array.Empty<object>());

        if (IsActive && IsEnabled)
        {
            await LoadDataIfPossible(filter);
        }
    }

    private static TeamFilter? CreateTeamFilterFromState(DataFiltersSelectionState filtersState)
    {
        if (filtersState.Team == null)
        {
            return null;
        }

        var teamFilter = new TeamFilter();
        teamFilter.Load(filtersState);

        return teamFilter;
    }
}
