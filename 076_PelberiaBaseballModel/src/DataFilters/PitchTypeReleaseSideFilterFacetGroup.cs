/*
 * Builds the release-side facet group from ReleasePositionInchesHorizontal, with one-decimal
 * precision. Any set value, negative ones included, feeds the minimum and maximum. Events whose
 * value is effectively zero do not count. The average is a plain arithmetic mean.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeReleaseSideFilterFacetGroup(PitchTypeReleaseSideFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false)
    : DoubleRoundedFilterFacetGroup(parent, filterPitchType, selected)
{
    protected override int Precision => 1;

    protected override IEnumerable<IMultiGameAtBatEvent>? GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        // A null input gives a null result, and negative sides are kept.
        return items?.Where(p => p.ReleasePositionInchesHorizontal.IsSet());
    }

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item)
    {
        return item.ReleasePositionInchesHorizontal.IsEffectivelyZero();
    }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.ReleasePositionInchesHorizontal;

    /// <summary>
    /// Averages every value passed in, including negative ones.
    /// </summary>
    internal override double CalcAverage(IEnumerable<double> values) => values.Average();
}
