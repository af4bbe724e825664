/*
 * Reads each pitch's Speed and ignores non-positive speeds when finding the range, while averaging
 * and facet creation come from the base class.
 */
using System.Linq;

using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeVelocityFilterFacetGroup : VelocityFilterFacetGroup {
    internal PitchTypeVelocityFilterFacetGroup(PitchTypeVelocityFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false) : base(parent, filterPitchType, selected) { }

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.Speed;

    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items) => items.Where(p => p.Speed > 0d);

    /// <summary>
    /// A pitch is excluded only when its speed is not positive and its type is Unknown, so a
    /// zero-speed pitch of a known type still counts.
    /// </summary>
    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => item.Speed <= 0d && item.PitchType == Games.PitchType.Unknown;
}
