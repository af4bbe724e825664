using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Data.Service;

public interface IPracticeSessionsDataServiceBase
{
    /// <summary>
    /// This method query database by id.
    /// </summary>
    Task<IEnumerable<PracticeSession>> GetPracticeSessionsById(string[] practiceSessionIds, CancellationToken cancellation = default);

    /// <summary>
    /// Gets the full practice session data (session, players and groups)
    /// </summary>
    Task<PracticeSession> LoadFullPracticeSession(String sessionId, CancellationToken cancellation = default);

    /// <summary>
    /// Load the practices sessions (excluding filtered by scopes)
    /// and the playes and groups Id
    /// </summary>
    Task<IEnumerable<PracticeSession>> LoadPracticeSessionsWithDetails(Boolean isBaseball, Boolean loadPlayers = true, Boolean loadGroups = true, CancellationToken cancellation = default);

    /// <summary>
    /// Fills player and group details into the sessions passed in.
    /// </summary>
    Task EnrichPracticeSessionsWithPlayerAndGroupDetails(IEnumerable<PracticeSession> sessions, CancellationToken cancellation = default);

    Task<IEnumerable<PracticeSession>> GetPracticeSessions(Boolean isBaseball, CancellationToken cancellation);

    /// <summary>
    /// Clears the cache behind HasCachedPracticeSessions and AllPracticeSessions.
    /// </summary>
    void ClearCachedPracticeSessions();

    Boolean HasCachedPracticeSessions { get; }

    /// <summary>
    /// Reads the cached sessions synchronously, so it only holds data after a load.
    /// </summary>
    PracticeSession[] AllPracticeSessions { get; }

    /// <summary>
    /// Returns all practice sessions except the Training Workout
    /// </summary>
    PracticeSession[] GetAllNonTrainingWorkoutPracticeSessions();
    
    /// <summary>
    /// Returns a string and a count, like the game export.
    /// </summary>
    Task<(String JsonData, Int32 EventCount)> ExportPracticeSessionEventsAsJson(String baseUrl, PracticeSession session, String accessToken, CancellationToken cancellation = default);
    
    Task<IEnumerable<IEventEntity>> GetPracticeSessionEventsForCsvExport(PracticeSession session, CancellationToken cancellation = default);
}
