/*
 * Builds the tilt facet group over nullable TimeSpan values. Only positive tilts set the minimum
 * and maximum and count toward the total. A missing tilt maps to minus one second. Facets are
 * created as TimeSpanTiltFacet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeTiltFilterFacetGroup(
    PitchTypeTiltFilter parent,
    FilterPitchTypeOptions filterPitchType,
    bool selected = false)
    : PitchTypeFilterFacetGroup<TimeSpan>(parent, filterPitchType, selected)
{
    protected override IEnumerable<IMultiGameAtBatEvent>? GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        return items.Where(p => p.Tilt > TimeSpan.Zero);
    }

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item)
    {
        // Written as a negation so that a null tilt, where the comparison is false, counts as
        // excluded.
        return !(item.Tilt > TimeSpan.Zero);
    }

    /// <summary>
    /// A null tilt becomes -00:00:01, which is below every positive tilt.
    /// </summary>
    internal override TimeSpan SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.Tilt ?? new TimeSpan(0, 0, 1).Negate();

    /// <summary>
    /// Averages the ticks of positive spans only, and returns 0 when there are none. For example,
    /// 1:30, 0 and 2:30 average to 72,000,000,000 ticks, which is 2:00.
    /// </summary>
    internal override double CalcAverage(IEnumerable<TimeSpan> values) =>
        values.Where(w => w.Ticks > 0).Select(s => s.Ticks).DefaultIfEmpty().Average();
    /// <summary>
    /// Tilt facets use a type whose name is shown in hours and minutes.
    /// </summary>
    internal override RangeFilterFacet<TimeSpan> CreateFacet(TimeSpan minimum, TimeSpan maximum)
    {
        return new TimeSpanTiltFacet(this, minimum, maximum);    
    }
}
