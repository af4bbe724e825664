/*
 * Rounded facet group for vertical release angle: angles passing FilterMetricDoubles.IsSet define
 * the range, angles that FilterMetricDoubles.IsEffectivelyZero flags drop out of the metric count,
 * and Precision is 1.
 */
using System.Linq;

using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeVerticalReleaseAngleFilterFacetGroup(PitchTypeVerticalReleaseAngleFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false)
    : DoubleRoundedFilterFacetGroup(parent, filterPitchType, selected) {
    protected override int Precision => 1;

    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items)
        => items?.Where(p => FilterMetricDoubles.IsSet(p.ReleaseVerticalAngle));

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => FilterMetricDoubles.IsEffectivelyZero(item.ReleaseVerticalAngle);

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.ReleaseVerticalAngle;

    /// <summary>
    /// Enumerable.Average throws on an empty sequence, so at least one value is needed.
    /// </summary>
    internal override double CalcAverage(IEnumerable<double> values) => values.Average();
}
