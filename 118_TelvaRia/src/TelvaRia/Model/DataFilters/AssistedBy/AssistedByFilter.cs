/*
 * Filters shots by the player credited with the assist. Facets are players ordered by last name.
 * The selection is saved to and restored from the AssistedBy slot of the shared selection state as
 * player ids together with the team context. Leaderboards are disabled for this filter.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Games;
using TelvaRia.Model.Utilities;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.AssistedBy;

[DataFilterKey("AssistedByFilter")]
[MGSCFilter]
public class AssistedByFilter : TeamDependentDelayedRestoreFilter<AssistedByFilter, HeatMapShotPlayer>
{
    public AssistedByFilter() : base(CreateModelComparer())
    {
        // The predicate is false only when the shot was made (iFGMade nonzero) and its assist
        // player id equals this player's id. A made shot assisted by player 7 gives false for
        // player 7, and a missed shot gives true for every player.
        Init((shot, player) => shot.iAssistPlayerId != player.iPlayerId || shot.iFGMade == 0);
    }

    public override string Name => "Assisted By";

    public override bool LeaderboardsDisabled => true;

    public override IFilterFacetGroupState<HeatMapShot> GetState()
    {
        return new AssistedByState(this);
    }

    protected override void LoadSelection(DataFiltersSelectionState source)
    {
        // Selects the facets whose iPlayerId appears in the saved id list, then lets the base
        // class load the rest.
        SelectFrom(source.AssistedBy.SelectedPlayersIids, p => p.iPlayerId);
        base.LoadSelection(source);
    }

    protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
    {
        var selectedPlayersIids = Selected.Select(player => player.iPlayerId).ToArray();

        // Replaces any earlier AssistedBy state as a whole rather than merging into it.
        selectionState.AssistedBy = new PlayersBasedFilterSelectionState
        {
            Team = TeamFilterSelectionState.Create(TeamContext),
            SelectedPlayersIids = selectedPlayersIids
        };
    }

    public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
    {
        return filtersState.AssistedBy;
    }

    private static IComparer<HeatMapShotPlayer> CreateModelComparer()
    {
        return new EntityComparer<HeatMapShotPlayer>(stats => stats.strLastName, false);
    }
}
