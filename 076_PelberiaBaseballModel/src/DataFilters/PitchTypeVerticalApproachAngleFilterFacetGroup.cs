/*
 * Rounded facet group for vertical approach angle: pitches whose angle passes
 * FilterMetricDoubles.IsSet define the range, angles that FilterMetricDoubles.IsEffectivelyZero
 * flags drop out of the metric count, and Precision is 1.
 */
using System.Linq;

using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeVerticalApproachAngleFilterFacetGroup(PitchTypeVerticalApproachAngleFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false)
    : DoubleRoundedFilterFacetGroup(parent, filterPitchType, selected) {
    protected override int Precision => 1;

    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items)
        => items?.Where(p => FilterMetricDoubles.IsSet(p.VerticalApproachAngle));

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => FilterMetricDoubles.IsEffectivelyZero(item.VerticalApproachAngle);

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.VerticalApproachAngle;

    /// <summary>
    /// Enumerable.Average throws on an empty sequence, so callers must pass at least one value.
    /// </summary>
    internal override double CalcAverage(IEnumerable<double> values) => values.Average();
}
