/*
 * Adds an on/off selection to a range facet group, so the filter can be switched off without
 * removing its facets. During an edit, any change to a facet's bounds or to the facet list selects
 * the group automatically. A suppression flag stops this while the code itself rebuilds, loads or
 * resets facets. Clearing the selection resets every facet to the group's bounds. A state snapshot
 * records the selection so that it can be compared and restored with the ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public abstract class SelectableRangeFilterFacetGroup<T> : RangeFilterFacetGroup<T>
    where T : struct, IEquatable<T>, IComparable<T> {
    /// <summary>
    /// Set only inside SuppressAutoSelectFromFacets, and cleared in finally even when the action
    /// throws.
    /// </summary>
    private bool _suppressRangeSelectionFromFacetChange;
    private bool _isSelected;

    protected SelectableRangeFilterFacetGroup(bool selected = false) {
        _isSelected = selected;
        Minimum = DefaultMinValue;
        Maximum = DefaultMaxValue;
        _allFacets.ItemChanged
            .Where(e => e.PropertyName == nameof(Minimum) || e.PropertyName == nameof(Maximum))
            .Subscribe(e => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    protected void SuppressAutoSelectFromFacets(Action action) {
        _suppressRangeSelectionFromFacetChange = true;
        try {
            action();
        } finally {
            _suppressRangeSelectionFromFacetChange = false;
        }
    }

    private void ResetFacetRangesToBounds()
        => _allFacets.Cast<RangeFilterFacet<T>>().DoNow(f => {
            f.Minimum = Minimum;
            f.Maximum = Maximum;
        });

    public override void BeginEdit() {
        base.BeginEdit();
        // These subscriptions go into the edit disposables, so auto-selection is active only while
        // editing.
        _editDisposables.Add(_allFacets.ItemChanged
            .Where(e => e.PropertyName == nameof(Minimum) || e.PropertyName == nameof(Maximum))
            .Subscribe(_ => TryAutoSelectFromNonEmptyFacets()));
        _editDisposables.Add(_allFacets.Changed.Subscribe(_ => TryAutoSelectFromNonEmptyFacets()));
    }

    /// <summary>
    /// Can only turn selection on, never off, and does nothing while suppressed or already
    /// selected.
    /// </summary>
    protected virtual void TryAutoSelectFromNonEmptyFacets() {
        if(_suppressRangeSelectionFromFacetChange || IsSelected) {
            return;
        }

        if(_allFacets.Cast<RangeFilterFacet<T>>().Any(ShouldCountFacetForAutoSelect)) {
            IsSelected = true;
        }
    }

    protected virtual bool ShouldCountFacetForAutoSelect(RangeFilterFacet<T> facet)
        => !facet.IsEmpty;

    public bool IsSelected {
        get => _isSelected;
        set {
            if(!value) {
                // Facets are reset under suppression so that the reset cannot immediately select
                // the group again.
                SuppressAutoSelectFromFacets(ResetFacetRangesToBounds);
            }

            if(_isSelected == value) {
                // Even when nothing changes, IsEmpty is raised so listeners see the facet ranges
                // that were just reset.
                if(!value) {
                    this.RaisePropertyChanged(nameof(IsEmpty));
                }

                return;
            }

            this.RaiseAndSetIfChanged(ref _isSelected, value);
            this.RaisePropertyChanged(nameof(IsEmpty));
            // IsChanged is reported only when a saved edit state exists to compare against.
            if(_state != null) {
                this.RaisePropertyChanged(nameof(IsChanged));
            }
        }
    }

    public override bool IsEmpty => !_isSelected;

    /// <inheritdoc />
    public override IFilterFacetGroupState<IMultiGameAtBatEvent> GetState()
        => new SelectedRangeFilterFacetGroupState<T>(this);

    /// <inheritdoc />
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection)
        => SuppressAutoSelectFromFacets(() => base.CreateFacets(items, preserveSelection));

    internal void LoadFrom(RangeData<T>[]? ranges)
        => SuppressAutoSelectFromFacets(() => LoadFromCore(ranges));

    private void LoadFromCore(RangeData<T>[]? ranges) {
        // Null leaves the current facets untouched; a missing Min or Max falls back to the group
        // bounds.
        if(ranges != null) {
            ClearFacets();
            AddFacets(ranges.Select(r => CreateFacet(r.Min ?? Minimum, r.Max ?? Maximum)));
        }
    }

    /// <inheritdoc />
    public override void Reset() {
        // Keeps the facet count: with 3 facets, two are added back after base.Reset. With no
        // facets the value is -1 and the loop does not run.
        var newFacets = _allFacets.Count() - 1;
        base.Reset();
        for(int count = 0; count < newFacets; count++) {
            AddFacet();
        }

        IsSelected = false;
    }
}
internal sealed class SelectedRangeFilterFacetGroupState<T> : RangeFilterFacetGroupState<T>
    where T : struct, IEquatable<T>, IComparable<T> {
    private readonly bool _isSelected;

    internal SelectedRangeFilterFacetGroupState(SelectableRangeFilterFacetGroup<T> group)
      : base(group)
        => _isSelected = group.IsSelected;

    /// <inheritdoc />
    public override bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> group) {
        var range = (SelectableRangeFilterFacetGroup<T>)group;
        // A change counts only when ValidateRanges passes, and then if either the selection or the
        // base ranges differ from the snapshot.
        return ValidateRanges(range) && (range.IsSelected != _isSelected || base.IsChanged(group));
    }

    /// <inheritdoc />
    public override void RestoreState(IFilterFacetGroup<IMultiGameAtBatEvent> group) {
        // Ranges are restored first, because restoring an unselected state resets them to the
        // bounds afterwards.
        base.RestoreState(group);
        ((SelectableRangeFilterFacetGroup<T>)group).IsSelected = _isSelected;
    }
}
#pragma warning restore IDE0130 // Namespace does not match folder structure
