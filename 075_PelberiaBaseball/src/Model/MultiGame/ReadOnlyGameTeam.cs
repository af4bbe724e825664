/*
 * Represents one team's side in a game and holds the game players created for it, keyed by record
 * id. It works out whether it is the home or the away side by comparing its team with the game's
 * teams, and it builds game player objects that point back to it.
 */
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model.Games;
using Team = Pelberia.Baseball.Model.Games.Team;

namespace Pelberia.Baseball.Model.MultiGame
{
    internal sealed class ReadOnlyGameTeam : IReadOnlyGameTeam
    {
        #region fields

        /// <summary>
        /// Keyed by the lineup record's string Id, so repeated lookups of the same entry return one
        /// shared object.
        /// </summary>
        private readonly Dictionary<string, ReadOnlyGamePlayer> _playersById = new();

        #endregion fields

        #region Constructors

        internal ReadOnlyGameTeam(MultiGameGame game, Team team)
        {
            Game = game;
            Team = team;
        }

        #endregion Constructors

        #region Properties

        public IReadOnlyGame Game { get; }

        public Team Team { get; }

        public GameTeamType GameTeamType
        {
            get
            {
                // Away is checked first and may be absent; a team that matches neither side makes
                // this getter throw rather than pick a side.
                if (Equals(Team, Game.AwayTeam?.Team))
                {
                    return GameTeamType.Away;
                }

                if (Equals(Team, Game.HomeTeam.Team))
                {
                    return GameTeamType.Home;
                }

                throw new Exception($"{GetType().Name} {Team.Name} is neither home nor away team in game {Game}.");
            }
        }
        #endregion Properties

        #region Public methods

        internal ReadOnlyGamePlayer? GetOrCreatePlayer(LineupEntry? dbPlayer)
        {
			ReadOnlyGamePlayer? player = null;
            // TryGetValue fills player on a hit; on a miss a new player is built and stored, and a
            // null entry returns null.
            if (dbPlayer != null  && !_playersById.TryGetValue(dbPlayer.Id, out player))
            {
                player = new ReadOnlyGamePlayer(dbPlayer, this);
                _playersById[dbPlayer.Id] = player;
            }

            return player;
        }

        internal ReadOnlyGamePlayer? GetOrCreatePlayer(BaseballEventPlayer? dbPlayer)
        {
			ReadOnlyGamePlayer? player = null;
            if (dbPlayer !=null && !_playersById.TryGetValue(dbPlayer.Id, out player))
            {
                player = new ReadOnlyGamePlayer(dbPlayer, this);
            }

            return player;
        }

        public override string ToString()
        {
            return $"{Team}";
        }

        #endregion Public methods
    }
}
