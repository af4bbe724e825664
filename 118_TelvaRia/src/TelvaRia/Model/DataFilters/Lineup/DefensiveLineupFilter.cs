/*
 * Stores and loads this lineup filter's selection in the DefensiveLineup slot of the shared
 * selection state; the lineup base class, built here with a false flag, supplies the filtering.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;

namespace TelvaRia.Model.DataFilters.Lineup;

[PCLAFilter]
[DataFilterKey("DefensiveLineupFilter")]
	public class DefensiveLineupFilter : LineupFilter<DefensiveLineupFilter>
{
	public override string Name
	{
		get
		{
			return "Defensive Lineup";
		}
	}

	public DefensiveLineupFilter()
		: base(false)
	{
	}

	public override LineupFilterSelectionState GetLineupFilterSelectionState(DataFiltersSelectionState filtersState)
	{
		return filtersState.DefensiveLineup;
	}

	/// <summary>
	/// This must write the same slot that GetLineupFilterSelectionState reads, or a saved selection
	/// would not be found again.
	/// </summary>
	protected override void SetSelectionState(DataFiltersSelectionState filtersState, LineupFilterSelectionState lineupState)
	{
		filtersState.DefensiveLineup = lineupState;
	}
}
