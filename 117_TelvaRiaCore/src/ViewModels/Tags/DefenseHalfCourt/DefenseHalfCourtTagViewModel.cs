/*
 * Declares a tag view model that works for any filter model type. Each instance takes its filter
 * model from the data-filters factory and its tag view type from the mapper. It gets a facets
 * service from the factory keyed by the filter type's registration key, or none when the type has
 * no key.
 */
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt
{
    /// <summary>
    /// Marker interface; being covariant lets a view model for a specific filter type be used as
    /// one for IDataFilter.
    /// </summary>
    public interface IDefenseHalfCourtTagsViewModel<out TFilterModel> : ITagsViewModel<TFilterModel>
        where TFilterModel : IDataFilter
    {
    }

    public class DefenseHalfCourtTagViewModel<TFilterModel> : 
        TagsViewModelBase<TFilterModel, EnumEntity<FiltrationDefenseHalfCourt>>, IDefenseHalfCourtTagsViewModel<TFilterModel>
        where TFilterModel : IDataFilter, ICloneableFilter<TFilterModel>, new()
        {
        public DefenseHalfCourtTagViewModel(
            IDataFiltersFactory dataFiltersFactory,
            ITagsStateProvider tagsStateProvider,
            IFilterFacetsServiceFactory filterFacetsServiceFactory,
            IDefenseHalfCourtFilterTagViewTypeMapper filterTagViewTypeMapper
        ) : base(tagsStateProvider, GetFilterFacetsService(filterFacetsServiceFactory), filterTagViewTypeMapper.GetTagViewType<TFilterModel>())
        {
            Model = dataFiltersFactory.GetDataFilter<TFilterModel>();
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before any instance member can
        /// be used.
        /// </summary>
        private static IFilterFacetsService GetFilterFacetsService(IFilterFacetsServiceFactory filterFacetsServiceFactory)
        {
            var filterKey = typeof(TFilterModel).GetFilterRegistrationKey();
            // A filter type without a registration key gets no facets service, and null is passed
            // to the base class.
            return filterKey is null
                ? null
                : filterFacetsServiceFactory.GetFilterFacetsService(filterKey);
        }
    }
}
