/*
 * Feeds time-to-plate values per pitch type to its filter, skipping non-positive times both when
 * finding the range and when counting metrics, and builds facets that compare times in
 * milliseconds.
 */
using System.Linq;

using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeTimeToHomePlateFilterFacetGroup : PitchTypeFilterFacetGroup<TimeSpan> {
    internal PitchTypeTimeToHomePlateFilterFacetGroup(PitchTypeTimeToHomePlateFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false) : base(parent, filterPitchType, selected) { }

    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items) => items.Where(p => p.TimeToPlate > TimeSpan.Zero);

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => item.TimeToPlate <= TimeSpan.Zero;

    internal override TimeSpan SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.TimeToPlate;

    /// <summary>
    /// Averages in ticks, and an empty input yields 0 instead of throwing; for example, 1.5 s and
    /// 2.0 s give 17,500,000 ticks.
    /// </summary>
    internal override double CalcAverage(IEnumerable<TimeSpan> values) => values.Select(s => s.Ticks).DefaultIfEmpty().Average();

    internal override RangeFilterFacet<TimeSpan> CreateFacet(TimeSpan minimum, TimeSpan maximum) => new TimeSpanTimeToHomePlateFacet(this, minimum, maximum);
}
