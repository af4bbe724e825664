/*
 * Tag view model for out-of-bounds types, whose items are enum entities. It needs only the tags
 * state provider, the facets service and the OutOfBounds view type, then sets Model to an
 * OutOfBoundsTypesFilter from the factory.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.OutOfBounds;

namespace TelvaRia.Core.ViewModels.Tags.OutOfBounds
{
    public class OutOfBoundsTypesTagViewModel : TagsViewModelBase<OutOfBoundsTypesFilter, EnumEntity<FiltrationOutOfBoundsType>>
    {
        /// <summary>
        /// The facets key is the literal "OutOfBoundsFilter", not the filter class name, so
        /// renaming the class does not change the lookup.
        /// </summary>
        public OutOfBoundsTypesTagViewModel(IDataFiltersFactory dataFiltersFactory,
            ITagsStateProvider tagsStateProvider, IFilterFacetsServiceFactory filterFacetsServiceFactory)
            : base(tagsStateProvider,
                filterFacetsServiceFactory.GetFilterFacetsService("OutOfBoundsFilter"), TagViewType.OutOfBounds)
        {
            Model = dataFiltersFactory.GetDataFilter<OutOfBoundsTypesFilter>();
        }
    }
}
