/*
 * Builds the spin-axis facet group with one-decimal precision. Only positive axes set the minimum
 * and maximum. Events whose axis is effectively zero do not count.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeSpinAxisFilterFacetGroup(PitchTypeSpinAxisFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false)
    : DoubleRoundedFilterFacetGroup(parent, filterPitchType, selected)
{
    protected override int Precision => 1;

    protected override IEnumerable<IMultiGameAtBatEvent>? GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        // Zero and negative axes are left out of the minimum and maximum.
        return items.Where(p => p.SpinAxis.IsPositive());
    }

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item)
    {
        return item.SpinAxis.IsEffectivelyZero();
    }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.SpinAxis;
}
