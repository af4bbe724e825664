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
	/// Games commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;Game&gt;" />
	public interface IGamesCommands : IReadWriteCommands<Game>
	{
		/// <summary>
		/// Get all games for a team
		/// </summary>
		/// <param name="teamId">The identifier.</param>
		/// <param name="seasonId">The season identifier.</param>
		/// <param name="competitionId">The competition identifier.</param>
		/// <param name="start">The start date.</param>
		/// <param name="end">The end date.</param>
		/// <param name="finalGames">The final games.</param>
		/// <param name="skip">The skip.</param>
		/// <param name="take">The take.</param>
		/// <returns></returns>
		Task<PagedResponse<Game>> GetByTeam(string teamId, string seasonId, string competitionId = null, DateTime? start = default, DateTime? end = default, bool? finalGames = default, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
		/// <summary>
		/// Same parameters and defaults as GetByTeam. It is a separate call with the same argument
		/// order, so teamId comes before seasonId.
		/// </summary>
		Task<PagedResponse<Game>> GetPublicByTeam(string teamId, string seasonId, string competitionId = null, DateTime? start = default, DateTime? end = default, bool? finalGames = default, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

		/// <summary>
		/// Get all games with the specific status for current user team owned seasons
		/// </summary>
		/// <param name="gameStatus">The status to filter on.</param>
		/// <param name="skip">The skip.</param>
		/// <param name="take">The take.</param>
		/// <returns></returns>
		Task<PagedResponse<Game>> GetByCurrentUserTeamAndStatus(GameStatus gameStatus, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

		/// <summary>
		/// Get all games with one of the provided statuses for current user team owned seasons
		/// </summary>
		/// <param name="gameStatuses">The statuses to filter on.</param>
		/// <param name="skip">The skip.</param>
		/// <param name="take">The take.</param>
		/// <returns></returns>
		Task<PagedResponse<Game>> GetByCurrentUserTeamAndStatus(IEnumerable<GameStatus> gameStatuses, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

		/// <summary>
		/// This looks up the games linked to the given game id, paged the same way as the other
		/// queries.
		/// </summary>
		Task<PagedResponse<Game>> GetByLinkedGame(string gameId, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        /// <summary>
        /// This looks a game up by its numeric iid rather than by its string id.
        /// </summary>
        Task<Response<Game>> GetByIid(uint iid, CancellationToken cancellationToken = default);

        /// <summary>
        /// This is the public counterpart of the single-game Get.
        /// </summary>
        Task<Response<Game>> GetPublic(string id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Here skip and take have no defaults and must always be passed, even as null.
        /// </summary>
        Task<PagedResponse<Game>> Search(SearchGamesParams searchParams, int? skip, int? take, CancellationToken cancellationToken = default);
		/// <summary>
		/// The same search parameters as Search, run through the public call.
		/// </summary>
		Task<PagedResponse<Game>> PublicSearch(SearchGamesParams searchParams, int? skip, int? take, CancellationToken cancellationToken = default);
        /// <summary>
        /// Here skip and take are plain ints, not nullable, so paging is always explicit. The
        /// expression is passed through as a string.
        /// </summary>
        Task<PagedResponse<Game>> GenerateReport(string expression, int skip, int take, CancellationToken cancellationToken = default);
        /// <summary>
        /// This takes a batch of ids and returns no payload.
        /// </summary>
        Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);
    }
}
