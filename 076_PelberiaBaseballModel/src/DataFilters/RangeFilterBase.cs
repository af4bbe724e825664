using System.Diagnostics.CodeAnalysis;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// A range filter that is on as soon as one of its ranges narrows the data; it saves its ranges
/// into, and loads them from, the selection state.
/// </summary>
public abstract class RangeFilterBase<T> : RangeFilterFacetGroup<T>, IDataFilter
    where T : struct, IEquatable<T>, IComparable<T>
{
    protected RangeFilterBase()
    {
        Minimum = DefaultMinValue;
        Maximum = DefaultMaxValue;
    }

    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

    public virtual bool IsValid => true;

    public virtual bool IsServerFilter => false;

    public override string ShortSummary => IsEmpty ? string.Empty : string.Join(", ", _allFacets.Cast<RangeFilterFacet<T>>().Select(f => f.Name));

    public override string Summary => ShortSummary;

    public void SaveSelectionState([DisallowNull] DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
        // An empty filter saves no ranges, so loading gives the whole range again.
        SaveSelectionState(selectionState, IsEmpty ? null! : _allFacets.Cast<RangeFilterFacet<T>>().Select(f => f.CreateRangeData()).ToArray());
    }

    public void LoadFrom([DisallowNull] IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
        var ranges = LoadFromInternal(source);
        if (ranges == null || ranges.Length == 0)
        {
            // Saved empty, it is loaded empty: the next data update spans it over the whole range (a
            // reset before the data came would fix it at the group's bounds before any data).
            ClearFacets();
            return;
        }

        // Saved bounds missing a side take the group's bound on that side.
        ClearFacets();
        foreach (var range in ranges)
            AddFacet(range.Min ?? Minimum, range.Max ?? Maximum);
    }

    public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items) => UpdateStateInternal(items);

    protected abstract void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<T>[] values);

    protected abstract RangeData<T>[]? LoadFromInternal(IDataFilterSelectionSource source);
}

/// <summary>
/// A range filter over a metric that only tracked plays have (practice and tracking data): plays
/// without the metric are left out of the bounds and the count, and out of the data while the filter is selected.
/// </summary>
public abstract class PracticeRangeFilterBase<T> : SelectableRangeFilterBase<T>
    where T : struct, IEquatable<T>, IComparable<T>
{
    protected PracticeRangeFilterBase(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        DataFilter = dataFilter;
    }

    protected DataFilter DataFilter { get; }

    /// <summary>True when the play has no value of the metric.</summary>
    protected abstract bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent);

    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items)
        => items.Where(e => !IsExcludedUntrackedMetric(e));

    protected override bool ExcludeFromFilteredCount(IMultiGameAtBatEvent atBatEvent) => IsExcludedUntrackedMetric(atBatEvent);

    // Some of these filters name themselves in Summary whenever they have a range, selected or not.
    public override string ShortSummary => IsEmpty ? string.Empty : base.ShortSummary;

    public override bool IsFiltered(IMultiGameAtBatEvent item)
        => !IsEmpty && (IsExcludedUntrackedMetric(item) || base.IsFiltered(item));
}
