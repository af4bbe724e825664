/*
 * Declares the asynchronous contract for practice session events. It has the same shape as the
 * game event contract but is keyed by session instead of by game. Its writes take no noQaMode or
 * LoggingPhase. Save combines inserts, updates and session-keyed deletes in one call. Reads return
 * PracticeEventEntity collections, JSON with a raw event count, asset strings or report results.
 */
using Pelberia.Client;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IPracticeSessionEventDataProvider
    {
        IPracticeSessionEventDataProvider Local { get; }

        Task<IEnumerable<PracticeEventEntity>> GetBySession(string sessionId, Datasource source, CancellationToken cancellation = default);

        Task<IEnumerable<PracticeEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        /// <summary>
        /// The tuple pairs the JSON text with an int count of raw events, so both come from one
        /// call.
        /// </summary>
        Task<(string Json, int TotalRawEvents)> GetPracticeSessionEventsAsJson(string baseUrl, string sessionId, Datasource datasource, string accessToken, bool isBaseball, CancellationToken cancellation = default);

        Task<IEnumerable<string>> GetEventAssets(IEnumerable<string> sessionIds, LanvaLix.Source source, Datasource datasource, bool asLoggedOnly = false, CancellationToken cancellation = default);

        Task Insert(IEnumerable<PracticeEventEntity> entities);

        Task Update(IEnumerable<PracticeEventEntity> events);

        Task DeleteById(IEnumerable<string> eventIds);

        /// <summary>
        /// cleanChangeStore is nullable with a null default, which gives three states: true, false
        /// and not stated.
        /// </summary>
        Task DeleteBySessionAndSource(string sessionId, Datasource source, bool? cleanChangeStore = null);

        /// <summary>
        /// Keys are session ids, and each value holds the event ids to delete within that session.
        /// </summary>
        Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> eventIdsBySessionId);

        Task Undelete(IEnumerable<string> eventIds);

        Task<IEnumerable<PracticeEventEntity>> GetSubstitutions(string[] sessionIds, Datasource source, CancellationToken cancellation = default);

        Task Save(IEnumerable<PracticeEventEntity> eventsToInsert, IEnumerable<PracticeEventEntity> eventsToUpdate, IReadOnlyDictionary<string, IEnumerable<string>> eventsToDeleteBySessionId);

        /// <summary>
        /// statusCallback is an Action taking GetAllLoadProgress values, so progress goes out
        /// through it while the Task carries the report results.
        /// </summary>
        Task<IEnumerable<PracticeEventReportResult>> GenerateMultiSessionReport(IEnumerable<string> expressions, LanvaLix.Source source, IEnumerable<EventType> eventTypes, Action<GetAllLoadProgress> statusCallback, CancellationToken cancellation = default);
    }
}
