/*
 * Range filter over exit speed in mph. Unlike the other range filters here, it takes the base
 * class's bounds and facet type unchanged, computes a real mean, and saves its ranges to HitSpeed.
 */
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BatterExitVelocityFilter : PracticeRangeFilterBase<double>, IVelocityDataFilter
{
    public BatterExitVelocityFilter(DataFilter dataFilter) : base(dataFilter)
    {
    }

    public string SummaryPrefix => $"\n{Resources.Model.MultiGame.DataFilter.BatterExitVelocity}";

    /// <summary>
    /// Nothing is shown when there are no facets; otherwise SummaryPrefix starts the line.
    /// </summary>
    public override string Summary => _allFacets.IsEmpty ? string.Empty : $"{SummaryPrefix}: {base.Summary}";

    /// <summary>
    /// A speed that is zero or negative fails IsPositive, so the event counts as untracked and is
    /// excluded.
    /// </summary>
    protected override bool IsExcludedUntrackedMetric(IMultiGameAtBatEvent atBatEvent) => !FilterMetricDoubles.IsPositive(atBatEvent.ExitSpeedMph);

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.ExitSpeedMph;
    /// <summary>
    /// Enumerable.Average throws on an empty sequence, so at least one speed must be supplied.
    /// </summary>
    internal override double CalcAverage(IEnumerable<double> values) => values.Average();

    protected override void SaveSelectionState(DataFilters.Persistance.DataFilterSelectionState selectionState, Pelberia.Baseball.Model.Persistance.RangeData<double>[] values)
    {
        selectionState.HitSpeed = values;
    }

    protected override Pelberia.Baseball.Model.Persistance.RangeData<double>[] LoadFromInternal(DataFilters.Persistance.IDataFilterSelectionSource source)
    {
        return source.State.HitSpeed;
    }
}
