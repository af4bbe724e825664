/*
 * Builds the spin-rate facet group directly on the generic group, with no rounding. Only positive
 * rates set the minimum and maximum, and zero or negative rates do not count. The average is a
 * plain mean of the values passed in.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeSpinRateFilterFacetGroup(
    PitchTypeSpinRateFilter parent,
    FilterPitchTypeOptions filterPitchType,
    bool selected = false)
    : PitchTypeFilterFacetGroup<double>(parent, filterPitchType, selected)
{
    protected override IEnumerable<IMultiGameAtBatEvent>? GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        return items.Where(p => p.SpinRate > 0);
    }

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item)
    {
        return item.SpinRate <= 0;
    }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.SpinRate;

    internal override double CalcAverage(IEnumerable<double> values) => values.Average();
}
