/*
 * Rounded facet group for vertical break in inches: breaks passing FilterMetricDoubles.IsSet
 * define the range, breaks that FilterMetricDoubles.IsEffectivelyZero flags drop out of the metric
 * count, and Precision is 1.
 */
using System.Linq;

using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeVerticalBreakFilterFacetGroup(PitchTypeVerticalBreakFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false)
    : DoubleRoundedFilterFacetGroup(parent, filterPitchType, selected) {
    protected override int Precision => 1;

    /// <summary>
    /// A null input sequence yields null, not an empty sequence.
    /// </summary>
    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items)
        => items?.Where(p => FilterMetricDoubles.IsSet(p.BreakInchesVertical));

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => FilterMetricDoubles.IsEffectivelyZero(item.BreakInchesVertical);

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.BreakInchesVertical;

    internal override double CalcAverage(IEnumerable<double> values) => values.Average();
}
