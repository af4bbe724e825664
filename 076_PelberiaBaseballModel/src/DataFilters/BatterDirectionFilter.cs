/*
 * Range filter over the exit direction angle of each at-bat event. Its bounds are rounded outward
 * to whole numbers, and the chosen ranges are stored in DirectionDegreesRanges.
 */
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BatterDirectionFilter : PracticeRangeFilterBase<double>
{
    public BatterDirectionFilter(DataFilter dataFilter) : base(dataFilter)
    {
    }

    /// <summary>
    /// Returns an empty string while there are no facets, keeping the combined summary free of an
    /// empty line.
    /// </summary>
    public override string Summary => _allFacets.IsEmpty ? string.Empty : $"\n{Resources.Model.MultiGame.DataFilter.Direction}: {base.Summary}";

    /// <summary>
    /// Only an angle that fails IsSet counts as untracked, so zero is kept as a real direction.
    /// </summary>
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent) => !FilterMetricDoubles.IsSet(atBatEvent.ExitDirectionAngle);

    protected override void SaveSelectionState(DataFilters.Persistance.DataFilterSelectionState selectionState, Pelberia.Baseball.Model.Persistance.RangeData<double>[] values)
    {
        selectionState.DirectionDegreesRanges = values;
    }

    protected override Pelberia.Baseball.Model.Persistance.RangeData<double>[] LoadFromInternal(DataFilters.Persistance.IDataFilterSelectionSource source)
    {
        return source.State.DirectionDegreesRanges;
    }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.ExitDirectionAngle;
    /// <summary>
    /// Rounds the lower bound down and the upper bound up. For example, angles spanning -44.7 to
    /// 38.1 yield a range of -45 to 39.
    /// </summary>
    protected override double SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Floor(base.SelectMinPitchValue(atBatEvent));
    protected override double SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Ceiling(base.SelectMaxPitchValue(atBatEvent));
    /// <summary>
    /// This filter reports 0 instead of averaging its values.
    /// </summary>
    internal override double CalcAverage(IEnumerable<double> values) => 0;

    internal override RangeFilterFacet<double> CreateFacet(double minimum, double maximum) => new DoubleRangeFacet(this, minimum, maximum);
}
