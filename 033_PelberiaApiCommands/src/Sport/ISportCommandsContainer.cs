/*
 * Groups one command set per sport collection behind get-only properties, so a caller reaches
 * games, players, seasons and the rest through one object.
 */
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// Commands for sport collections API operations
	/// </summary>
	public interface ISportCommandsContainer
	{
		ICompetitionsCommands Competitions { get; }
		IDivisionsCommands Divisions { get; }
		IConferencesCommands Conferences { get; }
		IGamesCommands Games { get; }
		ILeaguesCommands Leagues { get; }
		IPlayersCommands Players { get; }
        ISeasonsCommands Seasons { get; }
		ISportsCommands Sports { get; }
		ITeamsCommands Teams { get; }
		/// <summary>
		/// Game players come in two forms, typed by Player and by PlayerRef, while rosters are
		/// exposed only for Player.
		/// </summary>
		IGamePlayersCommands<Player> GamePlayers { get; }
		IGamePlayersCommands<PlayerRef> GamePlayerRefs { get; }
		IHideGamePlayerFlagsCommands HideGamePlayerFlags { get; }
		ITeamRostersCommands<Player> TeamRosters { get; }
		IVenuesCommands Venues { get; }
		IPositionsCommands Positions { get; }
        ISportAnnotationsCommands Annotations { get; }
        IUploadCommands Upload { get; }
    }
}
