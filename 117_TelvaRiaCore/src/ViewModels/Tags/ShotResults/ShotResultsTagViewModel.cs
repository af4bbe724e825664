/*
 * Tag view model for shot results, whose items are enum entities, using facets registered under
 * the ShotResultsFilter key. After each data load it refreshes its filter with a context built
 * from the application client.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model;

namespace TelvaRia.Core.ViewModels.Tags.ShotResults
{
    public class ShotResultsTagViewModel : TagsViewModelBase<ShotResultsFilter, EnumEntity<FiltrationShotResult>>
    {
        public ShotResultsTagViewModel(IDataFiltersFactory dataFiltersFactory,
            ITagsStateProvider tagsStateProvider, IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(tagsStateProvider, filterFacetsServiceFactory.GetFilterFacetsService("ShotResultsFilter"), TagViewType.ShotResult)
        {
            // Built through GetTagDataFilter with FiltrationShotResult as the enum type, rather
            // than through GetDataFilter as most tag view models here do.
            Model = dataFiltersFactory.GetTagDataFilter<ShotResultsFilter, FiltrationShotResult>();
        }

        protected override async Task LoadData()
        {
            // The refresh runs only once the awaited base load has finished; if base.LoadData
            // throws, the refresh is skipped.
            await base.LoadData();
            // for cross refreshing of filters steps
            Model.RefreshFilter(new FilterRefreshContext(AppComponent.Client));
        }
    }
}
