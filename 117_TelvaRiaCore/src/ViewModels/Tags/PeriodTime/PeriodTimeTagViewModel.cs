/*
 * Tag view model for period times, with period definitions as items. It passes the application and
 * applied-filter state providers to the team-sourced tags base, along with facets registered under
 * the PeriodTimeFilter key and the PeriodTime view type. It then sets Model to a PeriodTimeFilter
 * from the factory.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;

namespace TelvaRia.Core.ViewModels.Tags.PeriodTime
{
    public class PeriodTimeTagViewModel : TeamSourcedTagsViewModelBase<PeriodTimeFilter, PeriodDefinition>
    {
        public PeriodTimeTagViewModel(IApplicationStateProvider appStateProvider, IAppliedFilterStateProvider appliedFilterStateProvider,
            IDataFiltersFactory dataFiltersFactory, ITagsStateProvider tagsStateProvider, IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(appStateProvider, appliedFilterStateProvider, tagsStateProvider,
                filterFacetsServiceFactory.GetFilterFacetsService("PeriodTimeFilter"), TagViewType.PeriodTime)
        {
            Model = dataFiltersFactory.GetDataFilter<PeriodTimeFilter>();
        }
    }
}
