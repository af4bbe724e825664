/*
 * Defines the range filter on the distance at which the batted ball was last tracked, using
 * DistanceLastTracked as a double for both range testing and facet bounds. An event is treated as
 * untracked when FilterMetricDoubles.IsPositive rejects that distance. The base class's per-event
 * minimum is floored and its maximum ceiled, so the facet range always lands on whole numbers. For
 * example, a minimum of 87.3 and a maximum of 402.1 become 87 and 403. Selected ranges persist
 * through BatterLastTrackedDistanceRanges, and facets are DoubleRangeFacet instances.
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
/// Filters at-bat events by the distance the batted ball was last tracked.
/// </summary>
public sealed class BatterLastTrackedDistanceFilter : PracticeRangeFilterBase<double>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BatterLastTrackedDistanceFilter" /> class.
    /// </summary>
    /// <param name="dataFilter">The parent data filter.</param>
    public BatterLastTrackedDistanceFilter(DataFilter dataFilter) : base(dataFilter)
    { }

    /// <inheritdoc />
    public override string Summary
        => IsEmpty
            ? string.Empty
            : $"\n{DataFilterResources.LastTrackedDistance}: {base.Summary}";

    /// <inheritdoc />
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent)
        => !FilterMetricDoubles.IsPositive(atBatEvent.DistanceLastTracked);

    /// <inheritdoc />
    protected override void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<double>[] values)
    {
        // Assigns the array reference without copying it. LoadFromInternal reads this same
        // BatterLastTrackedDistanceRanges property, so renaming one side alone would lose saved
        // selections.
        selectionState.BatterLastTrackedDistanceRanges = values;
    }

    /// <inheritdoc />
    protected override RangeData<double>[] LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.BatterLastTrackedDistanceRanges;
    }


    /// <inheritdoc />
    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.DistanceLastTracked;

    /// <inheritdoc />
    protected override double SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent)
        => Math.Floor(base.SelectMinPitchValue(atBatEvent));

    /// <inheritdoc />
    protected override double SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent)
        => Math.Ceiling(base.SelectMaxPitchValue(atBatEvent));

    internal override double CalcAverage(IEnumerable<double> values) => 0;

    /// <inheritdoc />
    internal override RangeFilterFacet<double> CreateFacet(double minimum, double maximum) => new DoubleRangeFacet(this, minimum, maximum);
}
