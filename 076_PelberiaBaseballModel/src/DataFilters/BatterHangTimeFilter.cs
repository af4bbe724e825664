/*
 * Defines the hang-time range filter for at-bat events, built on PracticeRangeFilterBase with
 * TimeSpan values. Each event's BallHangTime is the value tested against the selected ranges and
 * the value used for facet bounds. Events whose hang time FilterMetricTimeSpans.IsExcluded rejects
 * are treated as untracked. Selected ranges persist through BatterHangTimeRanges on the selection
 * state, and the summary text stays empty while the filter is empty.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Filters at-bat events by the at-bat pitch's dropped-ball hang time.
/// </summary>
public sealed class BatterHangTimeFilter : PracticeRangeFilterBase<TimeSpan>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BatterHangTimeFilter" /> class.
    /// </summary>
    /// <param name="dataFilter">The parent data filter.</param>
    public BatterHangTimeFilter(DataFilter dataFilter) : base(dataFilter)
    { }

    /// <inheritdoc />
    public override string Summary
        => IsEmpty
            ? string.Empty
            : $"\n{DataFilterResources.HangTime}: {base.Summary}";

    /// <inheritdoc />
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent)
        => FilterMetricTimeSpans.IsExcluded(atBatEvent.BallHangTime);

    /// <inheritdoc />
    protected override void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<TimeSpan>[] values)
    {
        // Stores the array reference itself, not a copy. LoadFromInternal reads back the same
        // BatterHangTimeRanges property, so both methods must name it for a saved selection to
        // round-trip.
        selectionState.BatterHangTimeRanges = values;
    }

    /// <inheritdoc />
    protected override RangeData<TimeSpan>[] LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.BatterHangTimeRanges;
    }


    /// <inheritdoc />
    internal override TimeSpan SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.BallHangTime;

    /// <inheritdoc />
    internal override RangeFilterFacet<TimeSpan> CreateFacet(TimeSpan minimum, TimeSpan maximum) => new TimeSpanRangeFilterFacet(this, minimum, maximum);

    /// <inheritdoc />
    internal override double CalcAverage(IEnumerable<TimeSpan> values) => 0;
}
