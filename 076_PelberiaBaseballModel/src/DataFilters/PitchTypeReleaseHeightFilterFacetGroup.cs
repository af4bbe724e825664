/*
 * Builds the release-height facet group from ReleasePositionInchesVertical, using rounding to one
 * decimal. Only positive heights set the minimum and maximum, and events whose height is
 * effectively zero do not count. The minimum and maximum pitch values are rounded to one decimal.
 * A facet that covers the whole rounded range does not count toward auto-select.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal class PitchTypeReleaseHeightFilterFacetGroup(
    PitchTypeFilterBase<double> parent,
    FilterPitchTypeOptions filterPitchType,
    bool selected = false)
    : DoubleRoundedFilterFacetGroup(parent, filterPitchType, selected)
{
    protected override int Precision => 1;

    protected override IEnumerable<IMultiGameAtBatEvent>? GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        // Zero and negative heights are left out, so they cannot pull the minimum down.
        return items.Where(p => p.ReleasePositionInchesVertical.IsPositive());
    }

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item)
    {
        return item.ReleasePositionInchesVertical.IsEffectivelyZero();
    }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.ReleasePositionInchesVertical;

    /// <summary>
    /// Rounds to one decimal, so 5.25 becomes 5.3 as a bound.
    /// </summary>
    protected override double SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent) =>
        RoundMetric(SelectPitchValue(atBatEvent));

    protected override double SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent) =>
        RoundMetric(SelectPitchValue(atBatEvent));

    /// <summary>
    /// A facet that spans the full rounded range adds nothing to auto-select.
    /// </summary>
    protected override bool ShouldCountFacetForAutoSelect(RangeFilterFacet<double> facet)
    {
        return !IsRoundedFacetAtFullRange(facet);
    }

    /// <summary>
    /// Compares both ends after rounding. For example, with Minimum 4.96 and Maximum 6.04 (rounded
    /// 5.0 and 6.0), a facet from 4.95 to 6.04 rounds to 5.0 and 6.0 and counts as full range.
    /// </summary>
    private bool IsRoundedFacetAtFullRange(RangeFilterFacet<double> facet)
    {
        var roundedFacetMinimum = RoundMetric(facet.Minimum);
        var roundedFacetMaximum = RoundMetric(facet.Maximum);
        var roundedMinimum = RoundMetric(Minimum);
        var roundedMaximum = RoundMetric(Maximum);

        return roundedFacetMinimum <= roundedMinimum && roundedFacetMaximum >= roundedMaximum;
    }

    /// <summary>
    /// Midpoints round away from zero, so 2.25 gives 2.3 and -2.25 gives -2.3.
    /// </summary>
    private static double RoundMetric(double value) => Math.Round(value, 1, MidpointRounding.AwayFromZero);
}
