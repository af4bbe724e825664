/*
 * Extension methods that get a facets service from the factory by filter type, create a new
 * filter, have that service populate it, and then optionally pre-select facets. The Type overload
 * and the instance overload both go through GetFilterRegistrationKey, so a filter object and its
 * type resolve to the same service. The enum-based and play-type variants first build a populated
 * filter. Only then do they set IsSelected on facets whose model matches the requested values, so
 * a value with no matching facet is simply left unselected.
 */
using Pelberia;
using System;
using System.Linq;
using System.Threading.Tasks;

using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.Extensions;
using Pelberia.Common;

namespace TelvaRia.Data.Extensions
{
    public static class IFilterFacetsServiceFactoryExtensions
    {
        public static IFilterFacetsService GetFilterFacetsService(this IFilterFacetsServiceFactory service, Type filterType)
        {
            var filterTypeKey = filterType.GetFilterRegistrationKey();
            return service.GetFilterFacetsService(filterTypeKey);
        }

        public static IFilterFacetsService GetFilterFacetsService(this IFilterFacetsServiceFactory service, IDataFilter filter)
        {
            var filterTypeKey = filter.GetType().GetFilterRegistrationKey();
            return service.GetFilterFacetsService(filterTypeKey);
        }

        public static async Task<TFilter> GetFilter<TFilter>(this IFilterFacetsServiceFactory factory) where TFilter : IDataFilter, new()
        {
            // The filter starts empty, and PopulateFilter must finish before any facet selection
            // can see its facets.
            var filter = new TFilter();
            var filterFacetService = factory.GetFilterFacetsService<TFilter>();
            await filterFacetService.PopulateFilter(filter);
            return filter;
        }

        public static async Task<TFilter> GetFilter<TFilter>(this IFilterFacetsServiceFactory factory, FiltrationPlayType filtrationPlayType)
            where TFilter : IDataFilter, new()
        {
            var filter = new TFilter();
            // Uses the play-type specific service for the given play type instead of the plain
            // per-type one.
            var filterFacetService = factory.GetPlayTypeFilterFacetsService<TFilter>(filtrationPlayType);
            await filterFacetService.PopulateFilter(filter);
            return filter;
        }

        public static async Task<TFilter> GetEnumBasedFilter<TFilter, TFiltrationType>(this IFilterFacetsServiceFactory factory, TFiltrationType filtrationType)
            where TFilter : IDataFilter, new()
            where TFiltrationType : Enum
        {
            var filter = await factory.GetFilter<TFilter>();

            // Only visible facets that wrap EnumEntity of the same enum type are checked; OfType
            // skips other facet kinds.
            filter.VisibleFacets
                  .OfType<ISelectableModel<EnumEntity<TFiltrationType>>>()
                  .Where(p => p.Model.Value.Equals(filtrationType))
                  .DoNow(p => p.IsSelected = true);

            return filter;
        }

        public static async Task<TFilter> GetEnumBasedFilter<TFilter, TFiltrationType>(this IFilterFacetsServiceFactory factory, params TFiltrationType[] filtrationTypes)
            where TFilter : IDataFilter, new()
            where TFiltrationType : Enum
        {
            var filter = await factory.GetFilter<TFilter>();

            // An empty filtrationTypes array selects nothing and returns the filter as populated.
            filter.VisibleFacets
                  .OfType<ISelectableModel<EnumEntity<TFiltrationType>>>()
                  .Where(p => filtrationTypes.Contains(p.Model.Value))
                  .DoNow(p => p.IsSelected = true);

            return filter;
        }

        public static async Task<IFilter> GetFilter<TFilter>(this IFilterFacetsServiceFactory factory, FiltrationPlayType type, params FiltrationPlayType[] subTypes)
            where TFilter : PlayTypeFilterBase<TFilter>, IPlayTypeFilter, new()
        {
            var filter = await factory.GetFilter<TFilter>(type);

            // The groups are flattened, and a facet is selected when its play-type list contains
            // any of subTypes; with no subTypes nothing is selected.
            filter.FacetsGroups.SelectMany(x => x)
                  .Where(x => subTypes.Any(st => x.Model.FiltrationPlayTypes.Contains(st)))
                  .DoNow(p => p.IsSelected = true);

            return filter;
        }
    }
}
