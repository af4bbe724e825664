/*
 * Declares the game store. Games can be fetched in bulk, by team with filters, by the current
 * user's team and status, by string ids or by a uint iid, and through linked or possibly duplicate
 * games. It also covers reports, searches, boxscores, chart data and the logger phase for a game.
 * Writes are batch insert, update, delete and undelete. A synchronous check tells whether a game
 * was created offline in the same session.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Operations;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IGameDataProvider
    {
        IGameDataProvider Local { get; }

        Task<IEnumerable<Game>> GetAll(CancellationToken cancellation = default);

        /// <summary>
        /// A call with teamId alone resolves to the overload below, because this one has no default
        /// for seasonId. Named arguments such as start or opponentId also pick between the two.
        /// </summary>
        Task<IEnumerable<Game>> GetByTeam(string teamId, string seasonId, string competitionId = null, DateTime? start = null, DateTime? end = null, bool? finalGames = null, CancellationToken cancellation = default);

        Task<IEnumerable<Game>> GetByTeam(string teamId, string seasonId = null, DateTime? date = null, string opponentId = null, bool ignoreUserScopes = false, CancellationToken cancellation = default);

        Task<IEnumerable<Game>> GetByCurrentUserTeamAndStatus(IEnumerable<GameStatus> gameStatuses, CancellationToken cancellation = default);

        /// <summary>
        /// Takes an array, not a sequence. syncOffline defaults to null, which is a third value
        /// distinct from false.
        /// </summary>
        Task<IEnumerable<Game>> GetByIds(string[] gameIds, bool ignoreUserScopes = false, bool? syncOffline = null, CancellationToken cancellation = default);

        Task<Game> GetByIid(uint gameIid, CancellationToken cancellation = default);

        Task<IEnumerable<GameReport<BaseballGame>>> GetReport(string expression, string seasonId, string leagueId, string teamId, int[] loggingPhase, Source source, CancellationToken cancellation = default);

        Task<IEnumerable<Game>> GetGamesLinkedToGame(string pelberiaGameId, CancellationToken cancellation = default);

        Task<IEnumerable<Game>> SearchForDuplicateGames(Game game, CancellationToken cancellation = default);

        /// <summary>
        /// Returns a tuple of phase, game id and a flag. preferredPhaseIfMultiple defaults to
        /// JobType's default value.
        /// </summary>
        Task<(JobType jobType, string pelberiaGameId, bool hasPov)> GetLoggerPhase(string gameId, string loggerId, JobType preferredPhaseIfMultiple = default, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballGame>> Search(IEnumerable<string> expressions, Source source, CancellationToken cancellation = default);

        Task<BaseballBoxscore> GetBoxscore(string gameId, Source source, CancellationToken cancellation = default);

        Task<string> Get643ChartsData(string gameId, CancellationToken cancellation = default);

        Task Insert(IEnumerable<Game> games);

        Task Update(IEnumerable<Game> games);

        /// <summary>
        /// cleanChangesStore defaults to false.
        /// </summary>
        Task DeleteById(IEnumerable<string> gameIds, bool cleanChangesStore = false);

        Task Undelete(IEnumerable<string> gameIds);

        /// <summary>
        /// Returns a bool directly, with no Task and no cancellation token.
        /// </summary>
        bool IsCreatedOfflineInSameSession(string gameId);
    }
}
