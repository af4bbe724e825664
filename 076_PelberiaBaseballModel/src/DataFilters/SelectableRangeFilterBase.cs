/*
 * Implements a client-side range filter over at-bat events that serves as its own predicate, saves
 * and reloads its selection, and keeps Count equal to the number of events that pass it. Building
 * facets and updating state both finish by recounting against the same items. Loading first resets
 * the facets and bounds, then either rebuilds the facets from the stored ranges or builds an empty
 * set. Any change to the facet collection refreshes ShortSummary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;
#pragma warning restore IDE0130 // Namespace does not match folder structure
public abstract class SelectableRangeFilterBase<T> : SelectableRangeFilterFacetGroup<T>, IDataFilter
    where T : struct, IEquatable<T>, IComparable<T> {
    /// <summary>
    /// Starts unselected, so until something selects it the filter lets every event through.
    /// </summary>
    protected SelectableRangeFilterBase()
      : base(false)
        => _allFacets.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));

    /// <inheritdoc/>
    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

    /// <inheritdoc/>
    public bool IsValid => true;

    /// <inheritdoc/>
    public bool IsServerFilter => false;

    /// <inheritdoc/>
    public override string ShortSummary => Summary ?? "";

    /// <inheritdoc/>
    public void SaveSelectionState([DisallowNull]DataFilterSelectionState selectionState) {
        // The group is unselected exactly when IsEmpty, so null tells the derived class to store
        // "no selection" rather than a set of ranges.
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
        if(IsEmpty) {
            SaveSelectionState(selectionState, null);
            return;
        }

        var data = _allFacets.Cast<RangeFilterFacet<T>>().Select(facet => facet.CreateRangeData()).ToArray();
        SaveSelectionState(selectionState, data);
    }

    /// <inheritdoc/>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection) {
        base.CreateFacets(items, preserveSelection);
        // Facets were just rebuilt, so the pass count is recomputed against the same items.
        UpdateFilteredCount(items);
    }

    /// <inheritdoc/>
    public void LoadFrom([DisallowNull]IDataFilterSelectionSource source) {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
        // Bounds go back to their defaults before loading, so a stored range with no Min or Max
        // falls back to the default bounds.
        _allFacets.Clear();
        Minimum = DefaultMinValue;
        Maximum = DefaultMaxValue;
        var range = LoadFromInternal(source);
        if(range != null) {
            // Selected before the facets are added, so the loaded ranges take effect at once.
            IsSelected = true;
            _allFacets.AddRange(range.Select(r => CreateFacet(r.Min ?? Minimum, r.Max ?? Maximum)).ToArray());
        } else {
            // With nothing stored, an empty item set builds the facets and also sets Count to 0.
            CreateFacets([], false);
        }
    }

    /// <inheritdoc/>
    public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items)
      => SuppressAutoSelectFromFacets(() => {
          UpdateStateInternal(items);
          UpdateFilteredCount(items);
      });

    protected abstract void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<T>[]? values);

    protected abstract RangeData<T>[]? LoadFromInternal(IDataFilterSelectionSource source);

    protected virtual bool ExcludeFromFilteredCount(IMultiGameAtBatEvent atBatEvent) => false;

    protected void UpdateFilteredCount(IEnumerable<IMultiGameAtBatEvent>? items)
       => Count = CalculateFilteredCount(items);

    /// <summary>
    /// Null items give 0; otherwise an event counts when it is not excluded and either the filter
    /// is unselected or the event passes. With 10 events, 2 excluded and the filter unselected,
    /// Count is 8.
    /// </summary>
    protected int CalculateFilteredCount(IEnumerable<IMultiGameAtBatEvent>? items) {
        if(items == null) {
            return 0;
        }

        return items.Count(atBatEvent => !ExcludeFromFilteredCount(atBatEvent)
            && (IsEmpty || !IsFiltered(atBatEvent)));
    }
}
