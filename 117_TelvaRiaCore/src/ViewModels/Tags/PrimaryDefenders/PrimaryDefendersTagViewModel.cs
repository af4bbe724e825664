/*
 * Tag view model for primary defenders, built on the players tag base. It takes facets from the
 * service registered under the PrimaryDefendersFilter key and uses the PrimaryDefenders view type,
 * then sets Model to a PrimaryDefendersFilter from the factory.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;

namespace TelvaRia.Core.ViewModels.Tags.PrimaryDefenders
{
    public class PrimaryDefendersTagViewModel : PlayersTagViewModelBase<PrimaryDefendersFilter>
    {
        public PrimaryDefendersTagViewModel(IApplicationStateProvider appStateProvider, IAppliedFilterStateProvider appliedFilterStateProvider,
            IDataFiltersFactory dataFiltersFactory, ITagsStateProvider tagsStateProvider, 
            IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(appStateProvider, appliedFilterStateProvider, tagsStateProvider,
                filterFacetsServiceFactory.GetFilterFacetsService("PrimaryDefendersFilter"), 
                dataFiltersFactory, TagViewType.PrimaryDefenders)
        {
            // Model is assigned after the base constructor has run, so base constructor code
            // cannot see it.
            Model = dataFiltersFactory.GetDataFilter<PrimaryDefendersFilter>();
        }

        /// <summary>
        /// False, like the defensive lineup view model; the offensive lineup one returns true.
        /// </summary>
        protected override bool IsOffensive => false;
    }
}
