/*
 * Client-side filter over the players of the team context that tests each heat-map shot against
 * its listed defenders, with players ordered by last name. Selection is saved as the team context
 * plus the selected player ids, and loaded back by matching those ids. GetState supplies
 * PrimaryDefendersState snapshots, and leaderboards are reported as disabled.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PrimaryDefenders
{
    /// <summary>
    /// Represents Primary defenders filter.
    /// </summary>
    [DataFilterKey("PrimaryDefendersFilter")]
    public class PrimaryDefendersFilter : TeamDependentFilter<PrimaryDefendersFilter, Player>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrimaryDefendersFilter"/> class.
        /// </summary>
        public PrimaryDefendersFilter()
            : base(CreateModelComparer())
        {
            // Returns true when none of the shot's DefensePlayers has an iPlayerId equal to the
            // facet player's Id.Iid, and false as soon as one matches. A shot with no defenders
            // gives true.
            Init((shot, player) => !shot.DefensePlayers.Any(p => p.iPlayerId == player.Id.Iid));
        }

        /// <inheritdoc/>
        public override string Name
        {
            get { return "Primary Defender"; }
        }

        /// <inheritdoc/>
        public override string Summary
        {
            // Appends " - DEF" to the base summary text.
            get { return string.Format(base.Summary + " - DEF"); }
        }

        /// <inheritdoc/>
        public override bool IsServerFilter
        {
            get { return false; }
        }

        /// <inheritdoc/>
        public override bool LeaderboardsDisabled
        {
            get { return true; }
        }

        /// <inheritdoc/>
        public override IFilterFacetGroupState<HeatMapShot> GetState()
        {
            return new PrimaryDefendersState(this);
        }

        /// <inheritdoc/>
        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // Requires source.PrimaryDefenders to be non-null, because there is no check before it
            // is read. Facets are selected by matching their Id.
            SelectFrom(source.PrimaryDefenders.SelectedPlayersIds, pl => pl.Id);
        }

        /// <inheritdoc/>
        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            var selected = Selected.Select(player => player.Id).ToArray();
            var filterState = new PrimaryDefendersFilterSelectionState
            {
                Team = TeamFilterSelectionState.Create(TeamContext),
                SelectedPlayersIds = selected,
            };
            // The state is replaced even when no player is selected, in which case it holds an
            // empty id array.
            selectionState.PrimaryDefenders = filterState;
        }

        /// <inheritdoc/>
        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            return filtersState.PrimaryDefenders;
        }

        /// <summary>
        /// Players are sorted by last name.
        /// </summary>
        private static IComparer<Player> CreateModelComparer()
        {
            // Players are ordered by LastName.
            return new EntityComparer<Player>(stats => stats.LastName);
        }
    }
}
