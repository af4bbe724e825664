/*
 * Defines the contact spin rate range filter for at-bat events, reading ContactSpinRpm as a double
 * for both range testing and facet bounds. An event counts as untracked when
 * FilterMetricDoubles.IsPositive rejects its spin rate. The minimum and maximum picked by the base
 * class are widened to whole numbers, flooring the minimum and ceiling the maximum. For example, a
 * selected minimum of 2143.6 and maximum of 2398.2 become bounds of 2143 and 2399. Selections
 * persist through BatterHitSpinRateRanges, and each facet is a DoubleRangeFacet.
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
/// Filters at-bat events by the at-bat pitch's contact spin rate at bat.
/// </summary>
public sealed class BatterHitSpinRateFilter : PracticeRangeFilterBase<double>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BatterHitSpinRateFilter" /> class.
    /// </summary>
    /// <param name="dataFilter">The parent data filter.</param>
    public BatterHitSpinRateFilter(DataFilter dataFilter) : base(dataFilter)
    { }

    /// <inheritdoc />
    public override string Summary
        => IsEmpty
            ? string.Empty
            : $"\n{DataFilterResources.HitSpinRate}: {base.Summary}";

    /// <inheritdoc />
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent)
        => !FilterMetricDoubles.IsPositive(atBatEvent.ContactSpinRpm);

    /// <inheritdoc />
    protected override void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<double>[] values)
    {
        // Saves the array reference as is. LoadFromInternal must read the same
        // BatterHitSpinRateRanges property for the selection to survive a save and reload.
        selectionState.BatterHitSpinRateRanges = values;
    }

    /// <inheritdoc />
    protected override RangeData<double>[] LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.BatterHitSpinRateRanges;
    }


    /// <inheritdoc />
    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.ContactSpinRpm;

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
