/*
 * Snapshot state for the out-of-bounds facet group; it adds no behaviour beyond the base state.
 */
using TelvaRia.Model.DataFilters.OutOfBounds;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.ShotTypes;

	public class OutOfBoundsTypesFilterState : FilterFacetGroupState<HeatMapShot>
{
	public OutOfBoundsTypesFilterState(OutOfBoundsTypesFilter filter)
		: base(filter)
	{
	}
}
