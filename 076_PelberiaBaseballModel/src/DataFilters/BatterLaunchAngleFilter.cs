/*
 * Defines the launch-angle range filter for at-bat events, testing and bounding on
 * LaunchAngleDegrees as a double. An event is untracked only when FilterMetricDoubles.IsSet
 * rejects the angle, rather than through the IsPositive check the spin and distance filters use.
 * Facet bounds are widened to whole degrees by flooring the minimum and ceiling the maximum. For
 * example, -3.4 and 12.2 become -4 and 13, because Math.Floor rounds toward negative infinity.
 * Selections persist through BatterLaunchAngleDegreesRanges.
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
/// Filters at-bat events by the at-bat pitch's contact launch angle.
/// </summary>
public sealed class BatterLaunchAngleFilter : PracticeRangeFilterBase<double>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BatterLaunchAngleFilter" /> class.
    /// </summary>
    /// <param name="dataFilter">The parent data filter.</param>
    public BatterLaunchAngleFilter(DataFilter dataFilter) : base(dataFilter)
    { }

    /// <inheritdoc />
    public override string Summary
        => IsEmpty
            ? string.Empty
            : $"\n{DataFilterResources.LaunchAngle}: {base.Summary}";

    /// <inheritdoc />
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent)
        => !FilterMetricDoubles.IsSet(atBatEvent.LaunchAngleDegrees);

    /// <inheritdoc />
    protected override void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<double>[] values)
    {
        // Keeps the caller's array reference as is. LoadFromInternal returns this same
        // BatterLaunchAngleDegreesRanges property, so the two must stay paired for persistence to
        // work.
        selectionState.BatterLaunchAngleDegreesRanges = values;
    }

    /// <inheritdoc />
    protected override RangeData<double>[] LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.BatterLaunchAngleDegreesRanges;
    }


    /// <inheritdoc />
    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.LaunchAngleDegrees;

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
