using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// GamePlayers commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;GamePlayer&gt;" />
	public interface IGamePlayersCommands<T> : IReadWriteCommands<GamePlayer<T>> where T : IPlayer
	{

		/// <summary>
		/// Get GamePlayers for a specific game
		/// </summary>
		/// <param name="gameId">Id of the game.</param>
		/// <param name="skip">The skip.</param>
		/// <param name="take">The take.</param>
		/// <returns>Response with list of GamePlayers</returns>
		Task<PagedResponse<GamePlayer<T>>> GetByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// This returns tuples pairing each game player with a concrete Player, whatever T is. It
		/// takes no skip or take.
		/// </summary>
		Task<PagedResponse<Tuple<GamePlayer<T>, Player>>> GetLineupsByTeamInSeason(string seasonId, string teamId, CancellationToken cancellationToken = default);
		/// <summary>
		/// Here birthDate is required and is not nullable, unlike the entity-commands variant. The
		/// team id also comes first.
		/// </summary>
		Task<PagedResponse<Tuple<GamePlayer<T>, Player>>> GetByPersonalDetailsAndTeam(string teamId, string firstName, string lastName, DateTime birthDate, CancellationToken cancellationToken = default);

		/// <summary>
		/// This returns games rather than game players, filtered to the given seasons.
		/// </summary>
		Task<PagedResponse<Game>> GetGamesByPlayerAndSeasons(string playerId, ICollection<string> seasonIDs, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Paged by skip and take, like GetByGame.
        /// </summary>
        Task<PagedResponse<GamePlayer<T>>> GetByPlayer(string playerId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }
}
