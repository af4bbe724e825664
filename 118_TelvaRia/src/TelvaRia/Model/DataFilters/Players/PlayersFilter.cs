/*
 * A team-dependent filter over players, ordered by last name, that tests shots against each
 * player's Iid. Its selection is saved and restored as a list of player Iids together with the
 * team context, and Defensive reflects that context.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.Utils;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Games;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Players
{
    [DataFilterKey( "PlayersFilter" )]
    public class PlayersFilter
        : TeamDependentFilter<PlayersFilter, Player>
    {
        public PlayersFilter()
            : base(CreateModelComparer())
        {

            // The lambda is true when the shot's player id differs from the player's Iid, and also
            // for shots with no player, because the null compares unequal.
            Init((HeatMapShot shot, Player player) => 
                shot.Player?.iPlayerId != player.Id.Iid);
        }

        public override string Name
        {
            get { return "Players"; }
        }

        public override bool LeaderboardsDisabled
        {
            get { return true; }
        }

        /// <summary>
        /// False when there is no team context.
        /// </summary>
        public bool Defensive => TeamContext?.Defensive ?? false;

        public override IFilterFacetGroupState<HeatMapShot> GetState()
        {
            return new PlayersState( this );
        }

        protected override void LoadSelection( DataFiltersSelectionState source )
        {
            // Saved Iids are matched against each player's Iid, which is boxed to object for
            // SelectFrom's key selector.
            SelectFrom( source.Players.SelectedPlayersIids, p => (object) ( p.Id.Iid ) );
        }

        protected override void TrueSaveSelectionState( DataFiltersSelectionState selectionState )
        {
            var ids = Selected.Select( player => player.Id.Iid ).ToArray();
            // The team context is saved alongside the ids so the selection can be tied to the same
            // team when loaded.
            selectionState.Players = new PlayersBasedFilterSelectionState
            {
                Team = TeamFilterSelectionState.Create( TeamContext ),
                SelectedPlayersIids = ids
            };
        }

        public override ISelectionState GetFilterSelectionState( DataFiltersSelectionState filtersState )
        {
            return filtersState.Players;
        }

        private static IComparer<Player> CreateModelComparer()
        {
            return new EntityComparer<Player>( value => value.LastName, false );
        }
    }
}
