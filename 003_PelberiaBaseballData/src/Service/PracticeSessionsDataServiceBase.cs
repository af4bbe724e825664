/*
 * Loads practice sessions from the data provider, maps each raw record through DataMapper into a
 * data contract and builds a model session from it with ModelBuilder and the time zone provider.
 * Players, groups, substitutions, annotations, events and local raw video files are then attached
 * through PracticeSessionBuilder and the assets service. Most loaders start several provider
 * requests together, await them with Task.WhenAll and only then read each task's Result.
 * CachedPracticeSessions is shared state: it is replaced by a detailed load that includes both
 * players and groups, or by enrichment, and read by the public properties. The service also
 * supplies event data for JSON and CSV export.
 */
using Pelberia.Baseball.Data.Contracts.Export;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Common;
using LanvaLix.Baseball.Practice;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
using PracticeSessionType = Pelberia.Baseball.Model.Practice.PracticeSessionType;
using ModelPracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
using ModelVideoEvent = Pelberia.Baseball.Model.Games.IVideoEvent;
using DataPracticeSession = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession;
using IEventEntity = Pelberia.Baseball.DataContracts.IEventEntity;
using Datasource = LanvaLix.Baseball.Consolidated.Source.Datasource;
using EventType = LanvaLix.Baseball.Consolidated.Source.EventType;

namespace Pelberia.Baseball.Data.Service;

public partial class PracticeSessionsDataServiceBase : IPracticeSessionsDataServiceBase, IDisposable
{
    public bool HasCachedPracticeSessions => Helpers.Any(CachedPracticeSessions);
    /// <summary>
    /// ToArray copies the cache, so callers get a snapshot that later clears or refills do not
    /// change.
    /// </summary>
    public PracticeSession[] AllPracticeSessions => CachedPracticeSessions.ToArray();
    /// <summary>
    /// Builds a new filtered array on every call and leaves out only sessions whose type is
    /// TrainingWorkout.
    /// </summary>
    public PracticeSession[] GetAllNonTrainingWorkoutPracticeSessions() => CachedPracticeSessions.Where(s => s.PracticeType != PracticeSessionType.TrainingWorkout).ToArray();
    
    #region Protected members

    /// <summary>
    /// Is cleared before each refill, so it never mixes sessions from two loads.
    /// </summary>
    protected readonly List<PracticeSession> CachedPracticeSessions = [];

    protected readonly IBaseballDataProvider DataProvider;
    protected readonly DataMapper DataMapper;
    protected readonly ITimeZonesProvider TimeZonesProvider;
    protected readonly IAssetsDataServiceBase AssetsDataServiceBase;

    protected readonly System.Reactive.Disposables.CompositeDisposable Disposables = [];

    #endregion

    #region Constructor

    public PracticeSessionsDataServiceBase(IBaseballDataProvider dataProvider, IAssetsDataServiceBase assetsDataServiceBase, ITimeZonesProvider? timeZonesProvider = null)
    {
        DataProvider = dataProvider;
        AssetsDataServiceBase = assetsDataServiceBase;
        // Falls back to a new TimeZonesProvider when the caller passes none.
        TimeZonesProvider = timeZonesProvider ?? new TimeZonesProvider();
        DataMapper = DataMapper.Instance;
    }

    #endregion

    #region Region GetPracticeSessionById

    public async Task<IEnumerable<PracticeSession>> GetPracticeSessionsById(string[] practiceSessionIds, CancellationToken cancellation = default)
    {
        var response = await DataProvider.PracticeSessions.GetByIds(practiceSessionIds, null, cancellation);
        
        // Throws after the fetch if cancellation was requested, which skips mapping and the
        // annotation request.
        cancellation.ThrowIfCancellationRequested();
        
        var practiceSessions = response.Select(DataMapper.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession>)
            .Select(s => ModelBuilder.BuildPracticeSession(s, TimeZonesProvider))
            .ToArray();
        
        // Annotations are set on the built sessions in place before they are returned.
        await LoadPracticeSessionAnnotations(practiceSessions, cancellation);
        
        return practiceSessions;
    }

    public async Task<ModelPracticeSession> LoadFullPracticeSession(string sessionId, CancellationToken cancellation = default)
    {
        //Load the practice session...
        var apiSession = await DataProvider.PracticeSessions.GetById(sessionId, null, cancellation);
        // An unknown id returns null without starting any other request, although the return type
        // is not marked nullable, so callers must check.
        if (apiSession == null) return null;
        DataPracticeSession dbSession = DataMapper.Map<DataPracticeSession>(apiSession);
        var session = ModelBuilder.BuildPracticeSession(dbSession, TimeZonesProvider);
        // The provider calls take arrays of string ids, so the single id is wrapped as a
        // one-element array.
        var playersTasks = DataProvider.PracticeSessionPlayers.GetBySession([session.Id.Id], cancellation); // Load all related Practice session players
        var substitutionsTask = DataProvider.PracticeSessionEvents.GetSubstitutions([session.Id.Id], Datasource.PracticeEvent, cancellation); // Load all related Practice Session Substitutions
        var annotationsTask = LoadPracticeSessionAnnotations([session], cancellation);
        // When the session has no groups, a completed empty task stands in, so the later Result
        // read still works without a request.
        var groupsTasks = session.HasGroups ? DataProvider.TrainingWorkoutGroups.GetBySession([session.Id.Id], cancellation) : Task.FromResult(Enumerable.Empty<TrainingWorkoutGroup>());
        var eventsTask = DataProvider.PracticeSessionEvents.GetBySession(session.Id.Id, Datasource.PracticeEvent, cancellation);
        var localRawVideoFilesTask = AssetsDataServiceBase.TryGetLocalRawVideoFiles(sessionId, AggregateRootType.PracticeSession, false, cancellation);

        List<Task> tasks =
        [
            playersTasks,
            substitutionsTask,
            annotationsTask,
            groupsTasks,
            eventsTask,
            localRawVideoFilesTask
        ];
        
        // All six requests run at once; if any of them fails, WhenAll throws and nothing is built
        // onto the session.
        await Task.WhenAll(tasks);

        var sessionPlayers = playersTasks.Result;
        var substitutions = substitutionsTask.Result;
        var sessionGroups = groupsTasks.Result;
        var sessionEvents = eventsTask.Result;

        // Unlike the list loader, this passes the data session and its events, so the builder can
        // add full event details.
        BuildPracticeSessionDetails(session, sessionPlayers, sessionGroups, substitutions, dbSession, sessionEvents);

        var localRawVideoFiles = localRawVideoFilesTask.Result;
        // Local files are set on the session only when the list is non-null and non-empty.
        if (localRawVideoFiles != null && !localRawVideoFiles.IsEmpty())
        {
            session.SetLocalRawVideoFiles(localRawVideoFiles);
        }

        // Every asset of every video event is passed with the local file list, even when that list
        // is null or empty.
        AssetsDataServiceBase.UpdateLocalRawVideoFileAssets(session.Events.OfType<ModelVideoEvent>().SelectMany(e => e.Assets), localRawVideoFiles);

        return session;
    }
    #endregion

    #region Region GetPracticeSession

    /// <summary>
    /// Load the sessions of the current sport including players, groups, substitutions and annotations
    /// </summary>
    public async Task<IEnumerable<ModelPracticeSession>> LoadPracticeSessionsWithDetails(bool isBaseball, bool loadPlayers = true, bool loadGroups = true, CancellationToken cancellation = default)
    {
        // Materialized once, so the same instances are enriched, indexed, cached and returned.
        var sessions = (await GetPracticeSessions(isBaseball, cancellation)).ToArray();
        var sessionsIds = sessions.Select(s => s.Id.Id).ToArray();

        // Capacity 4 is the most tasks this method adds.
        List<Task> tasks = new(4);
        // These stay null when their flag is false and are only read under the same flag.
        Task<IEnumerable<PracticeSessionPlayer>>? playersTask = null;
        Task<IEnumerable<TrainingWorkoutGroup>>? groupsTask = null;
        if (loadPlayers)
        {
            playersTask = DataProvider.PracticeSessionPlayers.GetStartingBySession(sessionsIds, cancellation);
            tasks.Add(playersTask);
        }

        if (loadGroups)
        {
            groupsTask = DataProvider.TrainingWorkoutGroups.GetBySession(sessionsIds, cancellation);
            tasks.Add(groupsTask);
        }
        
        // Substitutions and annotations are loaded whatever the flags are.
        var substitutionsTask = DataProvider.PracticeSessionEvents.GetSubstitutions(sessionsIds, Datasource.PracticeEvent, cancellation); // Load all related Practice Session Substitutions
        var annotationsTask = LoadPracticeSessionAnnotations(sessions, cancellation);
        
        tasks.Add(substitutionsTask);
        tasks.Add(annotationsTask);
        
        await Task.WhenAll(tasks);

        // Copied to an array because it is filtered again for each session below.
        var substitutions = substitutionsTask.Result.ToArray();
        
        // Players whose Session or Session.Id is null are dropped; the rest are grouped by session
        // id, so two players of session "a" give one entry "a" holding both.
        Dictionary<string, PracticeSessionPlayer[]> playersBySession = loadPlayers ? 
            playersTask.Result.Where(p => p.Session?.Id != null).GroupBy(p => p.Session.Id)
                .ToDictionary(g => g.Key, g => g.ToArray()) : 
            [];
        
        Dictionary<string, TrainingWorkoutGroup[]> groupsBySession = loadGroups ? 
            groupsTask.Result.Where(g => g.Session?.Id != null).GroupBy(g => g.Session.Id)
                .ToDictionary(g => g.Key, g => g.ToArray()) : 
            [];
        
        foreach (var session in sessions)
        {
            if (!playersBySession.TryGetValue(session.Id, out var sessionPlayers))
            {
                // A session with no players found gets an empty array, so the builder always
                // receives a sequence.
                sessionPlayers = [];
            }
            
            if (!groupsBySession.TryGetValue(session.Id, out var sessionGroups))
            {
                sessionGroups = [];
            }
            
            // Scans every substitution for each session, so n sessions and m substitutions cost n
            // times m comparisons.
            var sessionSubstitutions =
                substitutions.Where(s => s.Session.Id == session.Id.Id);
            
            BuildPracticeSessionDetails(session, sessionPlayers, sessionGroups, sessionSubstitutions);
        }
        
        // Indexes are assigned after details are built, across all loaded sessions.
        ApplyDuplicateSessionIndexes(sessions);

        // A load without players or groups leaves the cache as it was, so the cache holds only
        // fully detailed sessions.
        if (loadPlayers && loadGroups)
        {
            ClearCachedPracticeSessions();
            CachedPracticeSessions.AddRange(sessions);
        }
        
        return sessions;
    }

    //Adds players and groups to the given sessions, updates the duplicated session indexes and replaces the cached sessions
    public async Task EnrichPracticeSessionsWithPlayerAndGroupDetails(IEnumerable<ModelPracticeSession> sessions, CancellationToken cancellation = default)
    {
        // Reuses the input when it is already an array instead of copying it.
        var sessionArray = sessions as ModelPracticeSession[] ?? sessions.ToArray();
        // An empty input returns at once and leaves the cache untouched.
        if (sessionArray.IsEmpty()) return;

        var sessionsIds = sessionArray.Select(s => s.Id.Id).ToArray();

        var playersTask = DataProvider.PracticeSessionPlayers.GetStartingBySession(sessionsIds, cancellation);
        var groupsTask = DataProvider.TrainingWorkoutGroups.GetBySession(sessionsIds, cancellation);
        // Players and groups are requested together; substitutions and annotations are not
        // reloaded here.
        await Task.WhenAll(playersTask, groupsTask);

        Dictionary<string, PracticeSessionPlayer[]> playersBySession = playersTask.Result.Where(p => p.Session?.Id != null)
            .GroupBy(p => p.Session.Id)
            .ToDictionary(g => g.Key, g => g.ToArray());

        Dictionary<string, TrainingWorkoutGroup[]> groupsBySession = groupsTask.Result.Where(g => g.Session?.Id != null)
            .GroupBy(g => g.Session.Id)
            .ToDictionary(g => g.Key, g => g.ToArray());

        foreach (var session in sessionArray)
        {
            if (!playersBySession.TryGetValue(session.Id, out var sessionPlayers))
            {
                sessionPlayers = [];
            }

            if (!groupsBySession.TryGetValue(session.Id, out var sessionGroups))
            {
                sessionGroups = [];
            }

            BuildPracticeSessionPlayerAndGroupDetails(session, sessionPlayers, sessionGroups);
        }
        
        // The cache ends up holding exactly these sessions, replacing whatever was loaded before.
        ApplyDuplicateSessionIndexes(sessionArray);
        ClearCachedPracticeSessions();
        CachedPracticeSessions.AddRange(sessionArray);
    }

    /// <summary>
    /// Sessions of one home team, day and type are told apart by their index: the first keeps 0,
    /// the later ones (by time) get 1, 2 and so on, which their names show.
    /// </summary>
    private static void ApplyDuplicateSessionIndexes(IEnumerable<ModelPracticeSession> sessions)
    {
        // Groups by home team id, calendar date and type; sessions of one team on the same day at
        // 09:00 and 14:00 get indexes 0 and 1, while one on another day gets 0 again.
        foreach (var duplicates in sessions.GroupBy(s => (s.HomeTeam.Team.Id, s.Date.Date, s.PracticeType)))
        {
            var index = 0;
            // Sorted by the full date and time, so the earliest session of a group keeps 0.
            foreach (var session in duplicates.OrderBy(s => s.Date))
            {
                session.Index = index++;
            }
        }
    }

    private static void BuildPracticeSessionPlayerAndGroupDetails(ModelPracticeSession session, IEnumerable<PracticeSessionPlayer> sessionPlayers, IEnumerable<TrainingWorkoutGroup> sessionGroups)
    {
        // The Select calls are lazy, so mapping happens only when the builder enumerates the
        // sequences.
        PracticeSessionBuilder.BuildPracticeSessionPlayerAndGroupDetails(
            session,
            sessionPlayers.Select(sp => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSessionPlayer>(sp)),
            sessionGroups.Select(g => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.TrainingWorkoutGroup>(g)));
    }

    public void ClearCachedPracticeSessions()
    {
        CachedPracticeSessions.Clear();
    }

    private static void BuildPracticeSessionDetails(ModelPracticeSession session, IEnumerable<PracticeSessionPlayer> sessionPlayers, IEnumerable<TrainingWorkoutGroup> sessionGroups,
        IEnumerable<PracticeEventEntity> sessionSubstitutions, DataPracticeSession? dbSession = null, IEnumerable<PracticeEventEntity>? sessionEvents = null)
    {
        // Substitutions are mapped from their ActionPlayer into lineup entries; the data session
        // and events are null for list loads, and events stay null when not given.
        PracticeSessionBuilder.BuildPracticeSessionDetails(
            session,
            sessionPlayers.Select(sp => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSessionPlayer>(sp)),
            sessionGroups.Select(g => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.TrainingWorkoutGroup>(g)),
            sessionSubstitutions.Select(s => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Source.LineupEntry>(s.ActionPlayer)),
            dbSession,
            sessionEvents?.Select(g => DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity>(g))
            );
    }

    //This function will load the practice sessions annotations and set them to the corresponding sessions
    private async Task LoadPracticeSessionAnnotations(IEnumerable<ModelPracticeSession> sessions, CancellationToken cancellation = default)
    {
        // Grouping by id means input sessions sharing an id all receive the same annotations; the
        // keys are the ids sent to the provider.
        Dictionary<string, Model.Practice.PracticeSession[]> sessionsById = sessions.GroupBy(g => g.Id.Id).ToDictionary(g => g.Key, g => g.ToArray());
        var response = await DataProvider.PracticeSessionAnnotations.GetBySession(sessionsById.Keys, cancellation);

        foreach (var annotation in response)
        {
            // Annotations whose document id is not among the requested sessions are skipped.
            if (!sessionsById.TryGetValue(annotation.Document.Id, out var annotationSessions))
            {
                continue;
            }

            // Each annotation is mapped once and then applied to every session with that id.
            DataContracts.Annotations.PracticeSessionAnnotation dbAnnotation = DataMapper.Map<DataContracts.Annotations.PracticeSessionAnnotation>(annotation);
            foreach (var session in annotationSessions)
            {
                ModelBuilder.BuildPracticeSessionAnnotation(session, dbAnnotation);
            }
        }
    }

    #endregion

    public Task<IEnumerable<PracticeSession>> GetPracticeSessions(bool isBaseball, CancellationToken cancellation)
    {
        // Passes this service's provider and time zone provider to the static loader.
        return GetPracticeSessions(DataProvider, TimeZonesProvider, isBaseball, cancellation);
    }

    internal static async Task<IEnumerable<PracticeSession>> GetPracticeSessions(IBaseballDataProvider dataProvider, ITimeZonesProvider timeZonesProvider, bool isBaseball, CancellationToken cancellation)
    {
        var sessions = await dataProvider.PracticeSessions.GetAll(cancellation);
        // The sport id is picked by the flag; sessions of the other sport are filtered out below.
        var currentSportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";

        var sessionsResponse = sessions
            .Where(g => g.Sport.Id == currentSportId)
            .Select(Pelberia.Baseball.Data.Mapper.DataMapper.Instance.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession>);
        // ToArray builds the model sessions once, so enumerating the result again does not rebuild
        // them.
        return sessionsResponse.Select(s => ModelBuilder.BuildPracticeSession(s, timeZonesProvider)).ToArray();
    }

    #region Region GetPracticeSession

    /// <summary>
    /// Fetches and builds one session without loading players, groups, events or annotations.
    /// </summary>
    private async Task<ModelPracticeSession> GetPracticeSession(string sessionId, CancellationToken cancellation)
    {
        var response = await DataProvider.PracticeSessions.GetById(sessionId, null, cancellation);
        DataPracticeSession dbPracticeSession = DataMapper.Map<DataPracticeSession>(response);
        var session = ModelBuilder.BuildPracticeSession(dbPracticeSession, TimeZonesProvider);

        return session;
    }
  
    
    #endregion
    
    public Task<(string JsonData, int EventCount)> ExportPracticeSessionEventsAsJson(string baseUrl, ModelPracticeSession session, string accessToken, CancellationToken cancellation = default)
    {
        // A null session throws before any request is made.
        ArgumentNullException.ThrowIfNull(session, nameof(session));

        // The session's IsBaseball result is passed so the provider can shape the JSON for that
        // sport.
        return DataProvider.PracticeSessionEvents.GetPracticeSessionEventsAsJson(baseUrl, session.Id.Id, Datasource.PracticeEvent, accessToken, session.IsBaseball(), cancellation);
    }

    public async Task<IEnumerable<IEventEntity>> GetPracticeSessionEventsForCsvExport(ModelPracticeSession session, CancellationToken cancellation = default)
    {
        ArgumentNullException.ThrowIfNull(session, nameof(session));
        // Checks cancellation before any request starts.
        cancellation.ThrowIfCancellationRequested();
        var practiceEvents = DataProvider.PracticeSessionEvents.GetBySession(session.Id.Id, Datasource.PracticeEvent, cancellation);
        var sessionPlayers = DataProvider.PracticeSessionPlayers.GetBySession([session.Id.Id], cancellation);
        // The away team is fetched only for SimGame sessions; otherwise a completed null task
        // stands in, so the away owner id passed below is null.
        var awayTeamTask = session.PracticeType == PracticeSessionType.SimGame ? DataProvider.Teams.GetById(session.AwayTeam.Team.Id, cancellation:cancellation) : Task.FromResult((LanvaLix.Sport.Team?)null);
        var homTeamsTask = DataProvider.Teams.GetById(session.HomeTeam.Team.Id, cancellation:cancellation);
        await Task.WhenAll(practiceEvents, awayTeamTask, homTeamsTask,sessionPlayers);
        
        var awayTeam = awayTeamTask.Result;
        var homeTeam = homTeamsTask.Result;
        
        // The owner ids and player map are set on the shared ExtendedExportData instance before
        // the events are returned, so they are in place when the caller exports those events.
        ExtendedExportData.Instance.SetGameOwnerTeamId(session.Owner.Team.Id);
        ExtendedExportData.Instance.SetTeamOwnerIds(awayTeam?.Owner?.Team?.Id, homeTeam?.Owner?.Team?.Id);
        ExtendedExportData.Instance.MapPlayersWithOwners(sessionPlayers.Result?.Select(DataMapper.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSessionPlayer>));
       
        // Keeps five event types, orders them by EventNumInGame and maps them lazily, so mapping
        // runs when the caller enumerates the result.
        return practiceEvents.Result.Where(e=> 
                e.EventType is EventType.BallEvent or 
                EventType.PlayerSub or 
                EventType.TrainingWorkoutEvent or 
                EventType.SubstituteGroupOfPlayers or 
                EventType.Unknown
            )
            .OrderBy(e=>e.EventNumInGame)
            .Select(e => DataMapper.Map<Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity>(e));
    }
    
    #region Dispose

    /// <summary>
    /// Disposes the held disposables whatever the flag's value is.
    /// </summary>
    protected virtual void Dispose(bool disposing) => Disposables.Dispose();

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // Dispose(true) has already released the held disposables, so SuppressFinalize tells the
        // runtime not to finalize this object.
        GC.SuppressFinalize(this);
    }

    #endregion
}
