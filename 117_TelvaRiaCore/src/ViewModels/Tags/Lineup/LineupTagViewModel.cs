/*
 * Shared base for the offensive and defensive lineup tags. It forwards its services and view type
 * to the players tag base, sets Model from the data filters factory for the concrete filter type,
 * and turns on AddTagsSeparately.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Model.Games;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Lineup;

namespace TelvaRia.Core.ViewModels.Tags.Lineup
{
    /// <summary>
    /// TDataFilter must be a value facet group over players that also implements ILineupFilter and
    /// has a parameterless constructor.
    /// </summary>
    public abstract class LineupTagViewModel<TDataFilter> : PlayersTagViewModelBase<TDataFilter>
        where TDataFilter : DataFilterValueFacetGroup<TDataFilter, Player>, ILineupFilter, new()
    {
        protected LineupTagViewModel(IDataFiltersFactory dataFiltersFactory,
            IApplicationStateProvider appStateProvider, IAppliedFilterStateProvider appliedFilterStateProvider,
            ITagsStateProvider tagsStateProvider, IFilterFacetsService filterFacetsService, TagViewType viewType)
            : base(appStateProvider, appliedFilterStateProvider, tagsStateProvider, filterFacetsService, dataFiltersFactory, viewType)
        {
            // Set after the players base constructor has run, so Model is not yet available while
            // base constructors execute.
            Model = dataFiltersFactory.GetDataFilter<TDataFilter>();
        }

        protected override bool AddTagsSeparately => true;
    }
}
