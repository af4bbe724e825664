/*
 * Filters heat-map shots by the opposing team, one facet per team, with teams ordered by full
 * name. The constructor registers a per-team predicate that tests each shot's opponent team id.
 * LoadSelection selects teams by id from the stored selection, and TrueSaveSelectionState writes
 * the selected ids back together with the current team context. GetState supplies the snapshot
 * type used to restore the selection or detect changes.
 */
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Games;
using TelvaRia.Model.Utilities;
using TelvaRia.Model.Utils;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Opponents;

[DataFilterKey("OpponentsFilter")]
public class OpponentsFilter : TeamDependentFilter<OpponentsFilter, Model.Games.Team>, ICBoxFilter, IDataFilter, IComponentAwareFilter
{
	public override string Name
	{
		get
		{
			return "Opponents";
		}
	}

	public override bool IsServerFilter
	{
		get
		{
			return false;
		}
	}

	public override bool LeaderboardsDisabled
	{
		get
		{
			return false;
		}
	}

	public bool Defensive
	{
		get
		{
			// With no team context the filter counts as offensive.
			return TeamContext?.Defensive ?? false;
		}
	}

	public OpponentsFilter()
		: base(CreateModelComparer())
	{
		// The predicate returns false only when the shot's opponent id equals the team's numeric
		// id, and true otherwise.
		Init((shot, team) => shot.iOpponentTeamId != team.Id.Iid);
	}

	public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
	{
		return filtersState.Opponents;
	}

	public override IFilterFacetGroupState<HeatMapShot> GetState()
	{
		return new OpponentsFilterState(this);
	}

	protected override void LoadSelection(DataFiltersSelectionState filtersState)
	{
		SelectFrom(filtersState.Opponents.OpponentTeamsIds, (Model.Games.Team team) => team.Id);
	}

	protected override void TrueSaveSelectionState(DataFiltersSelectionState filtersState)
	{
		EntityId[] ids = (from st in Selected
						  select st.Id).ToArray();

		// The team context is saved with the ids, so the stored opponents stay tied to the team
		// they were chosen against.
		filtersState.Opponents = new OpponentsFilterSelectionState
		{
			Team = TeamFilterSelectionState.Create(TeamContext),
			OpponentTeamsIds = ids
		};
	}

	private static IComparer<Model.Games.Team> CreateModelComparer()
	{
		// Teams are sorted by FullName.
		return new EntityComparer<Model.Games.Team>((Model.Games.Team team) => team.FullName);
	}
}
