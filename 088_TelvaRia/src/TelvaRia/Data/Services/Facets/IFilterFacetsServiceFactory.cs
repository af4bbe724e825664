/*
 * Declares three ways to get a facets service: by string key, by filter type, or by filter type
 * plus a play type.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;

namespace TelvaRia.Data.Services.Facets
{
    public interface IFilterFacetsServiceFactory
    {
        IFilterFacetsService GetFilterFacetsService(string key);

        IFilterFacetsService GetFilterFacetsService<TFilter>()
            where TFilter : IDataFilter;

        IFilterFacetsService GetPlayTypeFilterFacetsService<TFilter>(FiltrationPlayType filtrationPlayType)
            where TFilter : IDataFilter;
    }
}
