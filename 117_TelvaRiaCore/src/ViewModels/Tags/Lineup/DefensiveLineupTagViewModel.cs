/*
 * Defensive variant of the lineup tag view model. It takes facets from the service registered
 * under the DefensiveLineupFilter key and uses the DefensiveLineup view type. The shared lineup
 * base builds the Model for DefensiveLineupFilter.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Lineup;

namespace TelvaRia.Core.ViewModels.Tags.Lineup
{
    public class DefensiveLineupTagViewModel : LineupTagViewModel<DefensiveLineupFilter>
    {
        public DefensiveLineupTagViewModel(IDataFiltersFactory dataFiltersFactory,
            IApplicationStateProvider appStateProvider,
            IAppliedFilterStateProvider appliedFilterStateProvider, ITagsStateProvider tagsStateProvider,
            IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(dataFiltersFactory, appStateProvider, appliedFilterStateProvider, tagsStateProvider,
                filterFacetsServiceFactory.GetFilterFacetsService("DefensiveLineupFilter"),
                TagViewType.DefensiveLineup)
        {
        }

        /// <summary>
        /// False here; the offensive lineup view model returns true for the same member, and that
        /// is the only difference between the two besides key and view type.
        /// </summary>
        protected override bool IsOffensive => false;
    }
}
