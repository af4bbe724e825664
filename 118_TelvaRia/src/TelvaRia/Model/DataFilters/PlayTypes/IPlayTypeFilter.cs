/*
 * A play-type filter over heat map shots. It holds an overall play type, its facets in nested
 * groups, and a reactive read-only list of the selected display play types, and it can be cloned.
 */
namespace TelvaRia.Model.DataFilters.PlayTypes;

using System;
using System.Collections;
using System.Collections.Generic;
using ReactiveUI;
using TelvaRia.Model.Utilities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

public interface IPlayTypeFilter: IDataFilter, IEditableFilterFacetGroup<HeatMapShot>, IPlayTypeFilterBase
{
    FiltrationPlayType OverallPlayType { get; }
    IReadOnlyCollection<IReadOnlyCollection<PlayTypeFilterFacet>> FacetsGroups { get; }
    IReadOnlyReactiveList<DisplayFiltrationPlayType> Selected { get; }

    bool IsOverallSelected { get; set; }

    /// <summary>
    /// Takes the overall play type with groups of display play types, the same nested shape as
    /// FacetsGroups.
    /// </summary>
    void PopulateFilter(FiltrationPlayType overallPlayType, IReadOnlyCollection<IReadOnlyCollection<DisplayFiltrationPlayType>> playTypesGroups);

    IPlayTypeFilter CloneFilter();

    /// <summary>
    /// Takes an untyped sequence and a getter that maps each display play type to an object key.
    /// </summary>
    void SelectFrom(IEnumerable modelsToSelect, Func<DisplayFiltrationPlayType, object> uniqueValueGetter);
}
