/*
 * Snapshot state for the shot-types facet group; it adds nothing to the base state.
 */
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.ShotTypes;

public class ShotTypesFilterState : FilterFacetGroupState<HeatMapShot>
{
	public ShotTypesFilterState(ShotTypesFilter filter)
		: base(filter)
	{
	}
}
