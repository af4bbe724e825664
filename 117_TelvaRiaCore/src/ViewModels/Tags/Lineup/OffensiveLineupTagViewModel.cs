/*
 * Offensive variant of the lineup tag view model. It takes facets from the service registered
 * under the OffensiveLineupFilter key and uses the OffensiveLineup view type. The shared lineup
 * base builds the Model for OffensiveLineupFilter.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Lineup;

namespace TelvaRia.Core.ViewModels.Tags.Lineup
{
    public class OffensiveLineupTagViewModel : LineupTagViewModel<OffensiveLineupFilter>
    {
        public OffensiveLineupTagViewModel(IDataFiltersFactory dataFiltersFactory,
            IApplicationStateProvider appStateProvider,
            IAppliedFilterStateProvider appliedFilterStateProvider, ITagsStateProvider tagsStateProvider,
            IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(dataFiltersFactory, appStateProvider, appliedFilterStateProvider, tagsStateProvider,
                filterFacetsServiceFactory.GetFilterFacetsService("OffensiveLineupFilter"), TagViewType.OffensiveLineup)
        {
        }

        /// <summary>
        /// True here; the defensive lineup view model returns false for the same member.
        /// </summary>
        protected override bool IsOffensive => true;
    }
}
