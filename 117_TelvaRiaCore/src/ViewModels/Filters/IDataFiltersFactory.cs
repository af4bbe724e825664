/*
 * Creates data filters by type, by optional string key, or as tag filters whose facets are enum
 * entities. It also builds a composite filter from filter view models and breaks one cloneable
 * filter down into filters with a single facet each.
 */
using System;
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Games;

namespace TelvaRia.Core.ViewModels.Filters;

public interface IDataFiltersFactory
{
    TDataFilter GetDataFilter<TDataFilter>()
    where TDataFilter : IDataFilter;

    TDataFilter GetTagDataFilter<TDataFilter, TFiltrationType>()
    where TDataFilter : DataFilterValueFacetGroup<TDataFilter, EnumEntity<TFiltrationType>>, IDataFilter, new()
    where TFiltrationType : Enum;

    /// <summary>
    /// The key defaults to null, so a call to GetDataFilter() with no type argument resolves to
    /// this overload.
    /// </summary>
    IDataFilter GetDataFilter(string key = null);
    
    ICompositeFilter GetCompositeFilter(IReadOnlyCollection<IFilterViewModel<IDataFilter>> filterViewModels);

    /// <summary>
    /// TFilterValue appears in no parameter, so it cannot be inferred and callers must name both
    /// type arguments.
    /// </summary>
    List<TDataFilter> BreakDownIntoSingleFacetFilters<TDataFilter, TFilterValue>(TDataFilter dataFilter)
        where TDataFilter : IDataFilter, ICloneableFilter<TDataFilter>, new();
}
