/*
 * Tag view model for shot distances, whose items are enum entities. It takes facets registered
 * under the BespokeShotDistancesFilter key with the ShotDistance view type, then sets Model to a
 * BespokeShotDistancesFilter from the factory.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.ShotDistances;

namespace TelvaRia.Core.ViewModels.Tags.ShotDistances
{
    public class ShotDistancesTagViewModel : TagsViewModelBase<BespokeShotDistancesFilter, EnumEntity<FiltrationShotDistance>>
    {
        public ShotDistancesTagViewModel(IDataFiltersFactory dataFiltersFactory,
            ITagsStateProvider tagsStateProvider, IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(tagsStateProvider, filterFacetsServiceFactory.GetFilterFacetsService("BespokeShotDistancesFilter"), TagViewType.ShotDistance)
        {
            Model = dataFiltersFactory.GetDataFilter<BespokeShotDistancesFilter>();
        }
    }
}
