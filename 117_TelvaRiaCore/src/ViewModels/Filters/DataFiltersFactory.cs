/*
 * Resolves data filters from a dependency resolver, by type or optional key, builds composite
 * filters from the models of filter view models, and splits a multi-selection filter into
 * single-selection clones.
 */
using Splat;
using TelvaRia.Model.DataFilters;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Filters;

public class DataFiltersFactory : IDataFiltersFactory
{
    private readonly IReadonlyDependencyResolver _dependencyResolver;

    public DataFiltersFactory(IReadonlyDependencyResolver dependencyResolver)
    {
        _dependencyResolver = dependencyResolver;
    }

    public TDataFilter GetDataFilter<TDataFilter>() where TDataFilter : IDataFilter
    {
        return GetFromContainer<TDataFilter>();
    }

    public TDataFilter GetTagDataFilter<TDataFilter, TFiltrationType>()
        where TDataFilter : DataFilterValueFacetGroup<TDataFilter, EnumEntity<TFiltrationType>>, IDataFilter, new()
        where TFiltrationType : Enum
    {
        var filter = GetFromContainer<TDataFilter>();

        if (filter is EnumFilter<TDataFilter, TFiltrationType> enumFilter)
        {
            // Only enum-based filters are marked as tag filters; any other resolved type is
            // returned unchanged.
            enumFilter.IsTagFilter = true;
        }

        return filter;
    }

    public IDataFilter GetDataFilter(string key = null)
    {
        return GetFromContainer<IDataFilter>(key);
    }

    public ICompositeFilter GetCompositeFilter(IReadOnlyCollection<IFilterViewModel<IDataFilter>> filterViewModels)
    {
        // ToList takes the models as they are now, so later changes to the view-model collection
        // do not alter the composite's groups.
        return new CompositeDataFilter(filterViewModels.Select(p => p.Model).ToList());
    }

    public List<TDataFilter> BreakDownIntoSingleFacetFilters<TDataFilter, TFilterValue>(TDataFilter dataFilter)
        where TDataFilter : IDataFilter, ICloneableFilter<TDataFilter>, new()
    {
        // One clone per selected value, in the filter's order; each clone keeps only its value
        // selected.
        var selectedValues = dataFilter.GetSelectedOrderedFacets()
            .OfType<ISelectableModel<TFilterValue>>()
            .Select(facet => facet.Model)
            .ToList();

        var filters = new List<TDataFilter>();

        foreach (var value in selectedValues)
        {
            var clone = dataFilter.CloneFilter();

            foreach (var facet in clone.AllFacets.OfType<ISelectableModel<TFilterValue>>())
            {
                // Static Equals compares by value and copes with null models, so with A and B
                // selected the first clone keeps only A and the second only B.
                facet.IsSelected = Equals(facet.Model, value);
            }

            filters.Add(clone);
        }

        return filters;
    }

    private T GetFromContainer<T>(string key = null)
    {
        // The cast throws if the resolver returns an object that is not a T.
        return (T)_dependencyResolver.GetService(typeof(T), key);
    }
}
