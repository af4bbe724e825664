/*
 * The full contract for shot filters. It combines an editable facet group with reset, clear and
 * refresh, a predicate, validity, and save and load against the shared selection state.
 */
using System.Collections.Generic;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters;

public interface IDataFilter : IComponentAwareFilter, IEditableFilterFacetGroup<HeatMapShot>, IResetable, IFilter, IClearable
{
    string Name { get; }

    string Summary { get; }

    IFilterPredicate<HeatMapShot> FilterPredicate { get; }

    bool IsAvailable { get; set; }

    bool IsServerFilter { get; }

    bool IsValid { get; }

    void Save(DataFiltersSelectionState state);

    void Load(DataFiltersSelectionState state);

    ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState);

    /// <summary>
    /// Builds facets from untyped values. Passing preserveSelection true asks the filter to keep
    /// the current selection, and the default is false.
    /// </summary>
    void CreateFacets(IReadOnlyCollection<object> values, bool preserveSelection = false);

    IEnumerable<IFilterFacet<HeatMapShot>> GetSelectedOrderedFacets();
}
