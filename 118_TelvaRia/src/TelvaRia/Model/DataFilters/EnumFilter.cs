/*
 * Filters HeatMapShot items by enum-valued facets, counting only facets whose model reports
 * IsAvailable. RefreshFilter refreshes the base, then each visible facet's model with the same
 * context, then recomputes IsAllSelected and raises a ShortSummary change, so the summary reflects
 * post-refresh availability. Select-all and per-facet selection are synced both ways:
 * UpdateSelections pushes IsAllSelected down to facets, while UpdateAllSelectionOnSingleChange
 * only lifts it to true. Summaries, IsEmpty and IsFiltered all ignore unavailable facets and
 * values.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters;

public abstract class EnumFilter<TFilter, TFiltrationType>(IComparer<EnumEntity<TFiltrationType>>? comparer = null)
    : DataFilterValueFacetGroup<TFilter, EnumEntity<TFiltrationType>>(comparer) where TFilter : DataFilterValueFacetGroup<TFilter, EnumEntity<TFiltrationType>>, IDataFilter, new()
    where TFiltrationType : Enum
{
    /// <summary>
    /// A null VisibleFacets yields an empty sequence; Cast throws InvalidCastException if any
    /// visible facet is not this value facet type.
    /// </summary>
    private IEnumerable<IValueFilterFacet<HeatMapShot, EnumEntity<TFiltrationType>>> EnumFacets => VisibleFacets?.Cast<IValueFilterFacet<HeatMapShot, EnumEntity<TFiltrationType>>>()
                                                                                                ?? [];

    private IEnumerable<IValueFilterFacet<HeatMapShot, EnumEntity<TFiltrationType>>> AvailableFacets =>
        EnumFacets.Where(p => p.Model.IsAvailable);

    public bool IsTagFilter { get; set; }

    public override IEnumerable<EnumEntity<TFiltrationType>> GetSelectedAndVisibleValues() =>
        base.GetSelectedAndVisibleValues().Where(v => v.IsAvailable);

    public override void RefreshFilter(FilterRefreshContext context)
    {
        base.RefreshFilter(context);
        EnumFacets.DoNow(f => f.Model.RefreshFacet(context));
        UpdateAllSelection();

        this.RaisePropertyChanged(nameof(ShortSummary));
    }

    protected override void UpdateAllSelection()
    {
        // With no available facets All returns true, so IsAllSelected becomes true.
        IsAllSelected = AvailableFacets.All(p => p.IsSelected);
    }

    protected override void UpdateSelections()
    {
        // These two checks return when select-all and the facets already agree; otherwise every
        // available facet is set to IsAllSelected, and unavailable ones keep their state.
        if (AvailableFacets.Any(p => p.IsSelected == false) && IsAllSelected == false) return;
        if (AvailableFacets.All(p => p.IsSelected) && IsAllSelected) return;

        foreach (IValueFilterFacet<HeatMapShot, EnumEntity<TFiltrationType>> f in AvailableFacets)
        {
            f.IsSelected = IsAllSelected;
        }
    }

    protected override void UpdateAllSelectionOnSingleChange()
    {
        // Only ever sets true; deselecting one facet leaves IsAllSelected as it was.
        if (AvailableFacets.All(f => f.IsSelected))
        {
            IsAllSelected = true;
        }
    }

    /// <summary>
    /// Returns null, not an empty string, when no available value is selected; three available
    /// selections give "(3)".
    /// </summary>
    public override string ShortSummary => Selected.Count(p => p.IsAvailable) > 0 ? $"({Selected.Count(p => p.IsAvailable)})" : null;

    public override string Summary => IsEmpty == false ? AvailableFacets.Where(f => f.IsSelected).Select(f => f.Name).ToString(", ") : string.Empty;

    public override bool IsEmpty => AvailableFacets.Any(f => f.IsSelected) == false;

    public override bool IsFiltered(HeatMapShot item)
    {
        return AvailableFacets.Where(f => f.IsSelected).IsFilteredMany(item, UseOr);
    }
}
