/*
 * Range filter over the estimated contact distance in feet of each at-bat event. Its outer bounds
 * are rounded to whole feet, and selected ranges are persisted in
 * BatterEstimatedHitDistanceRanges.
 */
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BatterEstimatedHitDistanceFilter : PracticeRangeFilterBase<double>
{
    public BatterEstimatedHitDistanceFilter(DataFilter dataFilter) : base(dataFilter)
    {
    }

    /// <summary>
    /// Blank when no facets exist; otherwise the label is followed by the base range summary.
    /// </summary>
    public override string Summary => _allFacets.IsEmpty ? string.Empty : $"\n{Resources.Model.MultiGame.DataFilter.EstimatedHitDistance}: {base.Summary}";

    /// <summary>
    /// IsPositive is the test here, so a distance of zero or below is treated as untracked and the
    /// event is excluded.
    /// </summary>
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent) => !FilterMetricDoubles.IsPositive(atBatEvent.ContactDistanceFeet);

    protected override void SaveSelectionState(DataFilters.Persistance.DataFilterSelectionState selectionState, Pelberia.Baseball.Model.Persistance.RangeData<double>[] values)
    {
        selectionState.BatterEstimatedHitDistanceRanges = values;
    }

    protected override Pelberia.Baseball.Model.Persistance.RangeData<double>[] LoadFromInternal(DataFilters.Persistance.IDataFilterSelectionSource source)
    {
        return source.State.BatterEstimatedHitDistanceRanges;
    }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.ContactDistanceFeet;
    /// <summary>
    /// Floor and ceiling round the bounds to whole feet. For example, distances from 87.3 to 402.6
    /// produce a span of 87 to 403.
    /// </summary>
    protected override double SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Floor(base.SelectMinPitchValue(atBatEvent));
    protected override double SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Ceiling(base.SelectMaxPitchValue(atBatEvent));
    /// <summary>
    /// The average is fixed at 0 rather than taken from the distances.
    /// </summary>
    internal override double CalcAverage(IEnumerable<double> values) => 0;

    internal override RangeFilterFacet<double> CreateFacet(double minimum, double maximum) => new DoubleRangeFacet(this, minimum, maximum);
}
