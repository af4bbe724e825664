/*
 * Resolves facet services from Splat's global service locator, either by an explicit registration
 * key or by a key derived from the filter type. The play-type variant instead builds a new
 * PlayTypeFacetsService around the locator's play-type data provider and the given play type. The
 * interface lets callers ask for these three lookups without touching the locator.
 */
using Splat;
using TelvaRia.Data.Services.Facets.PlayTypes;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets;

public class FilterFacetsServiceFactory : IFilterFacetsServiceFactory
{
    public IFilterFacetsService GetFilterFacetsService(string key)
    {
        return Locator.Current.GetService<IFilterFacetsService>(key);
    }

    public IFilterFacetsService GetFilterFacetsService<TFilter>() where TFilter : IDataFilter
    {
        // The key comes from the filter type, so this lookup and the string overload find the same
        // service only when registration used that same key.
        var key = typeof(TFilter).GetFilterRegistrationKey();

        var service = Locator.Current.GetService<IFilterFacetsService>(key);

        return service;
    }

    public IFilterFacetsService GetPlayTypeFilterFacetsService<TFilter>(FiltrationPlayType filtrationPlayType)
        where TFilter : IDataFilter
    {
        // A fresh service is built on each call, because the play type is a constructor argument
        // rather than part of a registration.
        var playTypeValuesDataProvider = Locator.Current.GetService<IPlayTypeValuesDataProvider>();

        var service = new PlayTypeFacetsService(playTypeValuesDataProvider, filtrationPlayType);

        return service;
    }
}

public interface IFilterFacetsServiceFactory
{
    public IFilterFacetsService GetFilterFacetsService(string key);

    public IFilterFacetsService GetFilterFacetsService<TFilter>()
        where TFilter : IDataFilter;

    public IFilterFacetsService GetPlayTypeFilterFacetsService<TFilter>(FiltrationPlayType filtrationPlayType)
        where TFilter : IDataFilter;
}
