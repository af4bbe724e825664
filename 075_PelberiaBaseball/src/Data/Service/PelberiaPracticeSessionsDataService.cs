/*
 * Loads practice-session events for a set of data filters and returns, per filter, the multi-game
 * session objects those events belong to. GetMultiSessionEvents groups the filters and either
 * returns an early empty result or logs and runs the load. The load runs one event report per
 * filter group in parallel, then fetches the matching sessions and workout groups together and
 * files each event under its session, noting which filters matched it. Each session is then built,
 * in parallel unless a debugger is attached, and added to the bag of every matching filter before
 * final processing. CurrentUser, fed by the login stream, takes part in filter grouping.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Client;
using Pelberia.Common;
using Pelberia.Common.Equality;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Practice;
using DataMapper = Pelberia.Baseball.Data.Mapper.DataMapper;
using DBDocumentRef = Pelberia.Baseball.DataContracts.DocumentRef;
using DBPracticeEvent = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity;
using DBPracticeSession = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession;
using DBTrainingWorkoutGroup = Pelberia.Baseball.DataContracts.Baseball.Practice.TrainingWorkoutGroup;

namespace Pelberia.Baseball.Data.Service;

internal class PelberiaPracticeSessionsDataService : PracticeSessionsDataServiceBase, IPracticeSessionsDataService
{
    private readonly IConfigurationProvider _configurationProvider;

    /// <summary>
    /// Starts null and is replaced each time LoggedIn emits a user, so filter grouping sees the
    /// latest login.
    /// </summary>
    private User? CurrentUser { get; set; }

    public PelberiaPracticeSessionsDataService(IBaseballDataProvider dataProvider, IAssetsDataServiceBase assetsDataServiceBase,
        IConfigurationProvider configurationProvider, IApplicationStateProvider appStateProvider,
        ITimeZonesProvider? timeZonesProvider = null)
        : base(dataProvider, assetsDataServiceBase, timeZonesProvider)
    {
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(appStateProvider);

        _configurationProvider = configurationProvider;

        // The subscription is kept in Disposables so its lifetime is tied to that collection.
        Disposables.Add(appStateProvider.LoggedIn.Subscribe(user => CurrentUser = user));
    }

    public async Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>?> GetMultiSessionEvents(DataFilter[] filters, IProgress<string>? progressReporter = null, CancellationToken cancellation = default)
    {
        ArgumentNullException.ThrowIfNull(filters);

        // When grouping reports true, emptyResult is returned at once and no report is run or
        // logged.
        if (SynergyGamesDataService.GetFiltersGroupedData(filters, CurrentUser,
                out var filtersGroupedData, out var logMessage, out var emptyResult))
        {
            return emptyResult;
        }

        // The doubled braces leave literal {@DataSources} and {@Expressions} placeholders in the
        // template; data sources are joined by newlines, and each group's expressions by ';' with
        // groups split by newlines.
        return await DataServiceLogBase.LogDataAction(
            () => LoadMultiSessionEventsInternal(filters, filtersGroupedData, progressReporter, cancellation),
            nameof(GetMultiSessionEvents),
            $"{logMessage} {{@DataSources}} {{@Expressions}}",
            string.Join("\n", filtersGroupedData.Select(f => f.DataSourceType)),
            string.Join("\n", filtersGroupedData.Select(f => string.Join(";", f.Expressions))));
    }

    private async Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>?> LoadMultiSessionEventsInternal(DataFilter[] filters,
        GroupedFilterInfo[] filtersGroupedData, IProgress<string>? progressReporter = null,
        CancellationToken cancellation = default)
    {
        progressReporter?.Report(string.Format(Resources.Core.BusyIndicator.RetrievingEvents, filters.Length));

        // sync and both counters are shared by every report callback and passed by ref, so
        // concurrent groups update one running total under a single lock object.
        var sync = new object();
        var allEventsTaken = 0;
        var allEventsTotal = 0;

        void ReportProgress(GetAllLoadProgress status)
        {
            SynergyGamesDataService.ReportProgress(progressReporter, sync, ref allEventsTaken, status,
                ref allEventsTotal);
        }

        //Execute event report
        var eventsTasksByGroup = filtersGroupedData.ToDictionary(
            fd => fd,
            fd => DataProvider.PracticeSessionEvents
                .GenerateMultiSessionReport(fd.Expressions, fd.DataSourceType.ToSynergyClient(),
                    SynergyGamesDataService.GetEventTypes(_configurationProvider.IsBaseball), ReportProgress,
                    cancellation));

        // Every report task is finished past this point, which lets
        // GetMultiSessionDataFromEventReport read Result without blocking.
        await Task.WhenAll(eventsTasksByGroup.Values).ConfigureAwait(false);

        var sessions = await GetMultiSessionDataFromEventReport(eventsTasksByGroup, cancellation);

        // Every filter gets its own empty bag up front, so filters that match nothing still appear
        // as keys; bags are concurrent because sessions are built on parallel tasks.
        var result = filters.ToConcurentDictionary(f => f, _ => new ConcurrentBag<IMultiGameGame>());

        await DataServiceLogBase.LogDataAction(() => BuildMultiSessionEvents(sessions.Values, result, progressReporter),
            nameof(LoadMultiSessionEventsInternal), "{@TotalSessions}", sessions.Count);

        return await SynergyGamesDataService.ProcessMultiGameEvents(filters, result, AssetsDataServiceBase, cancellation);
    }

    private async Task<Dictionary<string, MultiSessionEventsInfo>> GetMultiSessionDataFromEventReport(
        Dictionary<GroupedFilterInfo, Task<IEnumerable<PracticeEventReportResult>>> eventsTasksByGroup,
        CancellationToken cancellationToken)
    {
        // Keyed by session id; each entry gathers all events and filters for one session across
        // every filter group.
        var sessions = new Dictionary<string, MultiSessionEventsInfo>();

        // Reading Result here is safe only because every report task was awaited before this
        // method is called. Events without an Id or a session id are passed over, as in the loop
        // below.
        var sessionIds = eventsTasksByGroup.SelectMany(t => t.Value.Result)
            .Where(e => !string.IsNullOrEmpty(e.Item?.Id) && !string.IsNullOrEmpty(e.Item?.Session?.Id))
            .Select(e => e.Item!.Session!.Id).Distinct()
            .ToArray();

        // Both lookups start before either is awaited, so sessions and workout groups load
        // concurrently.
        var multiSessionGamesTask = GetMultiSessionGames(sessionIds, cancellationToken);
        var groupsTask = GetPracticeSessionGroups(sessionIds, cancellationToken);

        await Task.WhenAll(new List<Task> { multiSessionGamesTask, groupsTask });

        var games = multiSessionGamesTask.Result.ToArray();
        var groups = groupsTask.Result.ToArray();

        foreach (var task in eventsTasksByGroup)
        {
            foreach (var eventReportResult in task.Value.Result)
            {
                if (string.IsNullOrEmpty(eventReportResult.Item?.Id))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(eventReportResult.Item?.Session?.Id))
                {
                    continue;
                }

                // Only the first event seen for a session creates its entry; later events reuse
                // it.
                if (!sessions.TryGetValue(eventReportResult.Item.Session.Id, out var sessionInfo))
                {
                    var sessionGame = (MultiGameGame?)games.FirstOrDefault(mg =>
                        mg.Id.Id == eventReportResult.Item.Session.Id);

                    var sessionGroups = groups.Where(g => g.Session.Id.Id == eventReportResult.Item.Session.Id)
                        .ToArray();
                    //Session object should be created in report building
                    if (sessionGame == null)
                    {
                        // Reached when GetByIds returned no session for this id; the session is
                        // then rebuilt from the copy embedded in the event, with the event's sport
                        // attached.
                        this.LogError(LogAreaBaseballClient.MultiSession, "Failed to load session data. Session Id = {id}",
                            new object[] { eventReportResult.Item.Session.Id });

                        var dbSession = DataMapper.Map<DBPracticeSession>(eventReportResult.Item.Session);
                        dbSession.Sport = DataMapper.Map<DBDocumentRef>(eventReportResult.Item.Sport);

                        sessionGame = MultiSessionBuilder.BuildPracticeSession(dbSession, sessionGroups);
                    }
                    else
                    {
                        // Sessions from GetMultiSessionGames are built with null groups, so the
                        // groups are attached here.
                        sessionGame.SessionGroups = sessionGroups;
                    }

                    sessionInfo = new MultiSessionEventsInfo(sessionGame);
                    sessions.Add(sessionGame.Id!, sessionInfo);
                }

                var dbEvent = DataMapper.Map<DBPracticeEvent>(eventReportResult.Item);

                // Events is keyed by event Id, so an event returned by several filter groups is
                // stored once.
                sessionInfo.Events.Add(dbEvent);

                // The report's Idd is an index into this group's Filters: Idd 2 picks the group's
                // third filter. DataFilters is a set, so each filter is recorded once per session.
                var filter = task.Key.Filters[(int)eventReportResult.Id.Idd];
                sessionInfo.DataFilters.Add(filter);
            }
        }

        return sessions;
    }

    public async Task<IEnumerable<IMultiGameGame>> GetMultiSessionGames(string[] sessionIds,
        CancellationToken cancellationToken = default)
    {
        // A null response is treated as no sessions.
        var sessionsResult =
            await DataProvider.PracticeSessions.GetByIds(sessionIds, cancellation: cancellationToken)
            ?? Enumerable.Empty<LanvaLix.Baseball.Practice.PracticeSession>();

        return sessionsResult.Select(s => DataMapper.Map<DBPracticeSession>(s)).Select(dbSession =>
            MultiSessionBuilder.BuildPracticeSession(dbSession, null)).ToArray();
    }

    private async Task<IEnumerable<PracticeSessionGroup>> GetPracticeSessionGroups(string[] sessionIds,
        CancellationToken cancellationToken = default)
    {
        var groupsResult =
            await DataProvider.TrainingWorkoutGroups.GetBySession(sessionIds, cancellationToken)
            ?? Enumerable.Empty<TrainingWorkoutGroup>();

        // The mapping is lazy and only runs when the caller materializes the sequence with
        // ToArray.
        return groupsResult.Select(DataMapper.Map<DBTrainingWorkoutGroup>).Select(BuildTrainingWorkoutGroup);
    }

    private PracticeSessionGroup BuildTrainingWorkoutGroup(DBTrainingWorkoutGroup g)
    {
        return ModelBuilder.BuildTrainingWorkoutGroup(g, TimeZonesProvider);
    }

    private static async Task BuildMultiSessionEvents(IReadOnlyCollection<MultiSessionEventsInfo> sessions, IDictionary<DataFilter, ConcurrentBag<IMultiGameGame>> result, IProgress<string>? progressReporter = null)
    {
        var processedPitches = 0;
        // Only events carrying a Pitch count toward progress; e.g. two sessions with 40 and 80
        // pitched events give 120.
        var totalPitches = sessions.Sum(g => g.Events.Count(e => e.Pitch != null));

        var tasks = new List<Task>();

        foreach (var gameInfo in sessions)
        {
            // ReSharper disable once AccessToModifiedClosure
            void Action() => BuildMultiGameEvents(gameInfo, result, progressReporter, ref processedPitches, totalPitches);

            // With a debugger attached, sessions are built inline one after another, easier to
            // step through; otherwise each runs on the thread pool.
            if (Debugger.IsAttached)
            {
                Action();
            }
            else
            {
                tasks.Add(Task.Run(Action));
            }
        }

        await Task.WhenAll(tasks).ConfigureAwait(false);
    }

    /// <summary>
    /// Per-session accumulator holding the built game, its deduplicated events and the set of
    /// filters whose reports contained any of them.
    /// </summary>
    private sealed class MultiSessionEventsInfo
    {
        internal MultiSessionEventsInfo(MultiGameGame game)
        {
            Game = game;
        }

        internal ISet<DataFilter> DataFilters { get; } = new HashSet<DataFilter>();

        /// <summary>
        /// Equality uses only the event Id, so two mapped copies of one event collapse to a single
        /// entry.
        /// </summary>
        internal ISet<DBPracticeEvent> Events { get; } = new HashSet<DBPracticeEvent>(new SelectorEqualityComparer<DBPracticeEvent, string>(e => e.Id!));

        internal MultiGameGame Game { get; }
    }

    private static void BuildMultiGameEvents(MultiSessionEventsInfo sessionEventsInfo, IDictionary<DataFilter, ConcurrentBag<IMultiGameGame>> result, IProgress<string>? progressReporter, ref int processedPitches, int totalPitches)
    {
        // DataFilters is never empty here, since every event added to an entry also adds a filter;
        // the first filter's source type is used for the whole session, and events are fed in
        // EventNumInGame order.
        var multiSessionBuilder = new MultiSessionBuilder(sessionEventsInfo.DataFilters.First().DataSourceType, sessionEventsInfo.Game, sessionEventsInfo.Events.OrderBy(e => e.EventNumInGame));
        multiSessionBuilder.BuildSessionDetails();

        foreach (var eventDataFilter in sessionEventsInfo.DataFilters)
        {
            // The same game instance goes into the bag of each filter that matched any of its
            // events.
            result[eventDataFilter].Add(sessionEventsInfo.Game);
        }

        Interlocked.Add(ref processedPitches, sessionEventsInfo.Events.Count(e => e.Pitch != null));

        // Gives a whole percentage: 30 of 120 processed pitches gives 25.
        var workProgress = Math.Round((double)processedPitches / totalPitches * 100);

        // When no event has a pitch, 0/0 gives NaN, which is reported as 100 percent.
        if (Double.IsNaN(workProgress))
        {
            workProgress = 100;
        }

        progressReporter?.Report(string.Format(Resources.Core.BusyIndicator.ProcessingEventsProgress, workProgress));
    }
}
