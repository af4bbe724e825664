/*
 * Range filter over each at-bat event's horizontal bearing. The data bounds are rounded outward to
 * whole numbers, and selections are stored in BatterBearingDegreesRanges.
 */
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BatterBearingFilter : PracticeRangeFilterBase<double>
{
    public BatterBearingFilter(DataFilter dataFilter) : base(dataFilter)
    {
    }

    /// <summary>
    /// Empty when no facets exist, so a filter without data adds nothing to the combined summary.
    /// </summary>
    public override string Summary => _allFacets.IsEmpty ? string.Empty : $"\n{Resources.Model.MultiGame.DataFilter.Bearing}: {base.Summary}";

    /// <summary>
    /// Uses IsSet rather than IsPositive, so only an unset bearing marks the event as untracked and
    /// excluded.
    /// </summary>
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent) => !FilterMetricDoubles.IsSet(atBatEvent.BearingFeetHorizontal);

    protected override void SaveSelectionState(DataFilters.Persistance.DataFilterSelectionState selectionState, Pelberia.Baseball.Model.Persistance.RangeData<double>[] values)
    {
        selectionState.BatterBearingDegreesRanges = values;
    }

    protected override Pelberia.Baseball.Model.Persistance.RangeData<double>[] LoadFromInternal(DataFilters.Persistance.IDataFilterSelectionSource source)
    {
        return source.State.BatterBearingDegreesRanges;
    }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.BearingFeetHorizontal;
    /// <summary>
    /// Floor and ceiling widen the bounds to whole numbers. For example, data from -12.4 to 31.2
    /// gives bounds of -13 and 32.
    /// </summary>
    protected override double SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Floor(base.SelectMinPitchValue(atBatEvent));
    protected override double SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Ceiling(base.SelectMaxPitchValue(atBatEvent));
    /// <summary>
    /// No average is computed; this always reports 0.
    /// </summary>
    internal override double CalcAverage(IEnumerable<double> values) => 0;

    internal override RangeFilterFacet<double> CreateFacet(double minimum, double maximum) => new DoubleRangeFacet(this, minimum, maximum);
}
