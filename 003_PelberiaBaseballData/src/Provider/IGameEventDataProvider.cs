/*
 * Declares the asynchronous contract for reading, reporting on and writing baseball game events.
 * Reads return BaseballEventEntity collections, a JSON string or report results, and writes return
 * a bare Task. Every write takes a batch rather than a single event. Deletions can be keyed by
 * game, so one call can span several games.
 */
using Pelberia.Client;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Operations;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IGameEventDataProvider
    {
        /// <summary>
        /// Returns another object of this same contract, so any member below can be called through
        /// it with unchanged arguments.
        /// </summary>
        IGameEventDataProvider Local { get; }

        Task<IEnumerable<BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballEventEntity>> GetByGame(string gameId, Datasource source, bool ignoreUserScopes = false, CancellationToken cancellation = default);

        /// <summary>
        /// The tuple pairs the JSON text with an int count of raw events, so a caller gets both
        /// from one call.
        /// </summary>
        Task<(string Json, int TotalRawEvents)> GetGameEventsAsJson(string baseUrl, string gameId, Datasource datasource, string accessToken, bool isBaseball, CancellationToken cancellation = default);

        Task<IEnumerable<string>> GetEventAssets(IEnumerable<string> gameIds, LanvaLix.Source source, Datasource datasource, bool asLoggedOnly = false, CancellationToken cancellation = default);

        Task<IEnumerable<EventReportResult>> GenerateMultiGameReport(IEnumerable<string> expressions, LanvaLix.Source source, IEnumerable<EventType> eventTypes, Action<GetAllLoadProgress> statusCallback, CancellationToken cancellation = default);

        /// <summary>
        /// noQaMode has no default here, so each caller of Insert, Update, DeleteById, Delete and
        /// Save must pass it.
        /// </summary>
        Task Insert(IEnumerable<BaseballEventEntity> events, bool noQaMode);

        /// <summary>
        /// Phase defaults to Unknown when the caller does not state which logging phase the update
        /// belongs to.
        /// </summary>
        Task Update(IEnumerable<BaseballEventEntity> events, bool noQaMode, LoggingPhase phase = LoggingPhase.Unknown);

        Task DeleteById(IEnumerable<string> eventIds, bool noQaMode);

        /// <summary>
        /// cleanChangeStore is a nullable bool defaulting to null, which gives three states: true,
        /// false and not stated.
        /// </summary>
        Task DeleteByGameAndSource(string gameId, Datasource source, bool? cleanChangeStore = null);

        Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> eventIdsByGameId, bool noQaMode);

        Task Undelete(IEnumerable<string> eventIds);

        /// <summary>
        /// Combines inserts, updates and game-keyed deletes in one call. The delete dictionary has
        /// the same shape as the one Delete takes.
        /// </summary>
        Task Save(IEnumerable<BaseballEventEntity> eventsToInsert, IEnumerable<BaseballEventEntity> eventsToUpdate, IReadOnlyDictionary<string, IEnumerable<string>> eventsToDeleteByGameId, bool noQaMode, LoggingPhase phase = LoggingPhase.Unknown);
    }
}
