/*
 * Generic tag view model for one play type filter type, with display play types as items. The view
 * type comes from the mapper for TFilterModel, and the facets service is looked up by that type's
 * registration key. Model is then set from the data filters factory.
 */
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Tags.PlayTypes
{
    public class PlayTypeTagViewModel<TFilterModel> : TagsViewModelBase<TFilterModel, DisplayFiltrationPlayType>, IPlayTypeTagsViewModel<TFilterModel>
        where TFilterModel : IDataFilter, ICloneableFilter<TFilterModel>, new()
    {
        public PlayTypeTagViewModel(IDataFiltersFactory dataFiltersFactory, ITagsStateProvider tagsStateProvider, 
            IFilterFacetsServiceFactory filterFacetsServiceFactory, IPlayTypesFilterTagViewTypeMapper filterTagViewTypeMapper)
            : base(tagsStateProvider, GetFilterFacetsService(filterFacetsServiceFactory), filterTagViewTypeMapper.GetTagViewType<TFilterModel>())
        {
            Model = dataFiltersFactory.GetDataFilter<TFilterModel>();
        }

        /// <summary>
        /// Static because it is called inside the base constructor arguments, where instance
        /// members cannot be used yet.
        /// </summary>
        private static IFilterFacetsService GetFilterFacetsService(IFilterFacetsServiceFactory filterFacetsServiceFactory)
        {
            var filterRegistrationKey = typeof(TFilterModel).GetFilterRegistrationKey();
            // A type with no registration key skips the factory lookup, and the base receives a
            // null facets service.
            if (filterRegistrationKey == null)
            {
                return null;
            }

            return filterFacetsServiceFactory.GetFilterFacetsService(filterRegistrationKey);
        }
    }
}
