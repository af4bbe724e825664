/*
 * Tag view model for shot types, whose items are enum entities. It loads data like its base and
 * then refreshes its filter with a context built from the application client.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model;

namespace TelvaRia.Core.ViewModels.Tags.ShotTypes
{
    public class ShotTypesTagViewModel : TagsViewModelBase<ShotTypesFilter, EnumEntity<FiltrationShotType>>
    {
        public ShotTypesTagViewModel(IDataFiltersFactory dataFiltersFactory,
            ITagsStateProvider tagsStateProvider, IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(tagsStateProvider,
                filterFacetsServiceFactory.GetFilterFacetsService(nameof(ShotTypesFilter)), TagViewType.ShotType)
        {
            // Built through GetTagDataFilter with FiltrationShotType as the enum type, matching
            // the shot results view model.
            Model = dataFiltersFactory.GetTagDataFilter<ShotTypesFilter, FiltrationShotType>();
        }

        protected override async Task LoadData()
        {
            // The refresh runs only after the awaited base load completes; an exception from
            // base.LoadData skips it.
            await base.LoadData();
            // for cross refreshing of filters steps
            Model.RefreshFilter(new FilterRefreshContext(AppComponent.Client));
        }
    }
}
