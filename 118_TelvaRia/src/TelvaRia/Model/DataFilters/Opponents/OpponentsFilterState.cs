/*
 * Snapshot state for the opponents facet group; it adds nothing to the base state, and its
 * constructor takes only an OpponentsFilter.
 */
using TelvaRia.Model.Games;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Opponents;

	public class OpponentsFilterState : FilterFacetGroupState<HeatMapShot>
{
	public OpponentsFilterState(OpponentsFilter filter)
		: base(filter)
	{
	}
}
