/*
 * Spread tag view model that gets its facets service from the factory under the key "SpreadFilter"
 * and its Model from the data filters factory.
 */
using Splat;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Spread;

namespace TelvaRia.Core.ViewModels.Tags.Spread;

public class SpreadTagViewModel : TagsViewModelBase<SpreadFilter, SpreadDefinition>
{
    public SpreadTagViewModel(IDataFiltersFactory dataFiltersFactory, ITagsStateProvider tagsStateProvider, IFilterFacetsServiceFactory filterFacetsServiceFactory)
        : base(tagsStateProvider, filterFacetsServiceFactory.GetFilterFacetsService("SpreadFilter"), TagViewType.Spread)
    {
        // The base receives no data filters factory, so the Model is set here.
        Model = dataFiltersFactory.GetDataFilter<SpreadFilter>();
    }
}
