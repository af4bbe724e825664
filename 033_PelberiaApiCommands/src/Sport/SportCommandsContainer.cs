/*
 * Gathers the general sport command objects into one ISportCommandsContainer. These cover the
 * competition, division, conference, league and season hierarchy, along with games, players,
 * teams, rosters, venues, positions, annotations and uploads. LanvaLix.Sport is imported so the
 * generic arguments used below resolve without qualification. Each property is get-only and is
 * filled once by the constructor.
 */
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Sport
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="SportCommandsContainer"]/*'/>
    /// </summary>
    public class SportCommandsContainer : ISportCommandsContainer
    {
        /// <summary>
        /// Seventeen command objects, one per property. The properties are declared after the
        /// constructor, which C# allows because get-only auto-properties can be assigned in any
        /// constructor of their class wherever they are declared.
        /// </summary>
        public SportCommandsContainer(ICompetitionsCommands competitions,
            IDivisionsCommands divisions,
            IConferencesCommands conferences,
            IGamesCommands games,
            ILeaguesCommands leagues,
            IPlayersCommands players,
            ISeasonsCommands seasons,
            ISportsCommands sports,
            ITeamsCommands teams,
            IGamePlayersCommands<Player> gamePlayers,
            IGamePlayersCommands<PlayerRef> gamePlayerRefs,
            IHideGamePlayerFlagsCommands hideGamePlayerFlags,
            ITeamRostersCommands<Player> teamRosters,
            IVenuesCommands venues,
            IPositionsCommands positions,
            ISportAnnotationsCommands annotations,
            IUploadCommands upload)
        {
            Competitions = competitions;
            Divisions = divisions;
            Conferences = conferences;
            Games = games;
            Leagues = leagues;
            Players = players;
            Seasons = seasons;
            Sports = sports;
            Teams = teams;
            // GamePlayers and GamePlayerRefs use the same generic interface closed over Player and
            // PlayerRef. Because these are different types, each needs its own implementation and
            // its own argument.
            GamePlayers = gamePlayers;
            GamePlayerRefs = gamePlayerRefs;
            HideGamePlayerFlags = hideGamePlayerFlags;
            // TeamRosters is also closed over Player, the same type argument GamePlayers uses.
            TeamRosters = teamRosters;
            Venues = venues;
            Positions = positions;
            Annotations = annotations;
            Upload = upload;
        }

        /// <inheritdoc/>
        public ITeamRostersCommands<Player> TeamRosters { get; }
        /// <inheritdoc/>
        public ICompetitionsCommands Competitions { get; }
        /// <inheritdoc/>
        public IDivisionsCommands Divisions { get; }
        /// <inheritdoc/>
        public IConferencesCommands Conferences { get; }
        /// <inheritdoc/>
        public IGamesCommands Games { get; }
        /// <inheritdoc/>
        public ILeaguesCommands Leagues { get; }
        /// <inheritdoc/>
        public IPlayersCommands Players { get; }
        /// <inheritdoc/>
        public ISeasonsCommands Seasons { get; }
        /// <inheritdoc/>
        public ISportsCommands Sports { get; }
        /// <inheritdoc/>
        public ITeamsCommands Teams { get; }
        /// <inheritdoc/>
        public IGamePlayersCommands<Player> GamePlayers { get; }
        /// <inheritdoc/>
        public IGamePlayersCommands<PlayerRef> GamePlayerRefs { get; }

        /// <inheritdoc/>
        public IHideGamePlayerFlagsCommands HideGamePlayerFlags { get; }

        /// <inheritdoc/>
        public IVenuesCommands Venues { get; }

        /// <inheritdoc/>
        public IPositionsCommands Positions { get; }

        /// <inheritdoc/>
        public ISportAnnotationsCommands Annotations { get; }

        /// <inheritdoc/>
        public IUploadCommands Upload { get; }
    }
}
