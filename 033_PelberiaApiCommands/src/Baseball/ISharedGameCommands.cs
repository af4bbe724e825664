namespace Pelberia.Api.Commands.Baseball
{
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using LanvaLix;
	using LanvaLix.Baseball.Request;
	using LanvaLix.Baseball;

	/// <summary>
	/// Read-write commands for shared baseball games, plus listing, single copy and bulk copy of
	/// games shared to the current user.
	/// </summary>
	public interface ISharedGameCommands : IReadWriteCommands<SharedGame>
	{
		/// <summary>
		/// Get shared games calling API '/api/baseball/games/bysport/{sportId}?sourceType=My&gameIds={gameIds}'.
		/// </summary>
		Task<PagedResponse<SharedGame>> GetSharedGamesByMyTeam(string sportId, IEnumerable<string> gameIds = null,
			int? skip = null, int? take = null, CancellationToken cancellationToken = default);

		/// <summary>
		/// Get shared games to current user. Use API '/api/baseball/games/shared'.
		/// </summary>
		Task<PagedResponse<SharedGame>> GetSharedGamesToMe(GetSharedGamesToMeRequest request);

		/// <summary>
		/// Copy shared game to my account. Use API '/api/baseball/games/shared/{id}/copy'.
		/// </summary>
		/// <returns>New game id in my account.</returns>
		Task<string> CopyGame(string sharedGameId, CancellationToken cancellationToken = default);

		/// <summary>
		/// Copy specified shared games to my account. Use API '/api/baseball/games/shared/copy'.
		/// </summary>
		/// <returns>Id of job for copying shared games to my account.</returns>
		Task<string> BulkCopySharedGames(IEnumerable<string> sharedGameIds, CancellationToken cancellationToken = default);
		
		/// <summary>
		/// Gets abstract request for bulk copying shared games by its request id. Use API '/api/baseball/games/shared/copy/{requestId}'.
		/// Useful to get shared games ids which was successfully copied to user account through GetSharedGamesToMe(request) method.
		/// </summary>
		/// <returns>Copy shared game request (use request.resultsTo.{{teamId}} to get request result for my games).</returns>
		Task<CopySharedGamesRequestEntity> GetCopySharedGamesRequest(string requestId, CancellationToken cancellationToken = default);
	}
}
