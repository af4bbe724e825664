/*
 * Reads the horizontal approach angle of each at-bat event for a rounded-double facet group that
 * covers one pitch type of PitchTypeHorizontalApproachAngleFilter. The base class calls these
 * overrides, which pick the value, the events that feed the min and max, the events left out of
 * the count, and how values are averaged.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class PitchTypeHorizontalApproachAngleFilterFacetGroup : DoubleRoundedFilterFacetGroup
{
	internal PitchTypeHorizontalApproachAngleFilterFacetGroup(
		PitchTypeHorizontalApproachAngleFilter parent,
		FilterPitchTypeOptions filterPitchType,
		bool selected = false)
		: base(parent, filterPitchType, selected)
	{
	}

	protected override int Precision => 1;

	protected override IEnumerable<IMultiGameAtBatEvent>? GetItemsForMinMax(
		IEnumerable<IMultiGameAtBatEvent>? items)
	{
		if ( items == null )
		{
			return null;
		}
		return items.Where(p => FilterMetricDoubles.IsSet(p.HorizontalApproachAngle));
	}

	protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item)
		=> FilterMetricDoubles.IsEffectivelyZero(item.HorizontalApproachAngle);

	internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent)
		=> atBatEvent.HorizontalApproachAngle;

	/// <summary>
	/// Enumerable.Average throws InvalidOperationException on an empty sequence, so callers must
	/// pass at least one value.
	/// </summary>
	internal override double CalcAverage(IEnumerable<double> values)
		=> System.Linq.Enumerable.Average(values);
}
