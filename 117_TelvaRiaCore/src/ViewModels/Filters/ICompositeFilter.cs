/*
 * Describes a filter built from child filters. It exposes all the children, finds one by its type,
 * and narrows the set to the active ones, optionally limited to those available now or to those
 * available for a component attribute type.
 */
using System.Collections.Generic;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Utilities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Core.ViewModels.Filters;

public interface ICompositeFilter : IDataFilter, IComponentAwareFilter, IEditableFilterFacetGroup<HeatMapShot>
{
    IReadOnlyCollection<IDataFilter> Filters { get; }

    TFilterType GetChildFilter<TFilterType>()
        where TFilterType : IDataFilter;

    IReadOnlyCollection<IDataFilter> GetActiveFilters();

    IReadOnlyCollection<IDataFilter> GetActiveAndCurrentlyAvailableFilters();

    IReadOnlyCollection<IDataFilter> GetActiveAndAvailableFilters<T>()
        where T : ComponentAttribute;
}
