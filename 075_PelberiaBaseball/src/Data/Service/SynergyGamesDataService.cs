/*
 * Serves baseball game data: team game searches and schedules, plain multi-game searches, and
 * multi-game event reports built from per-player data filters. An event report groups the filters
 * by data source and starts one report request per group, all running at once. It then loads every
 * game the events mention and collects each game's events and matching filters. Each game is built
 * on its own task and added to the result of every filter it matched, and local video assets are
 * refreshed last. Progress goes to an optional reporter under a lock or with Interlocked, since
 * callbacks and builders run concurrently. The current user arrives through a login subscription
 * and is read for admin and TrackMan access.
 */
using Pelberia.Baseball.Data.Provider;
#pragma warning disable CS1591

namespace Pelberia.Baseball.Data.Service
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Base = Pelberia.Baseball.Model.Base;

    using Pelberia.Baseball.Model;
    using System.Threading;
    using Sport = Pelberia.Baseball.DataContracts.Sport;
    using LanvaLix;
    using LanvaLix.Sport.Baseball;
    using LanvaLix.Baseball.Consolidated;
    using LanvaLix.Baseball.Consolidated.Reports;

    using global::System.Collections.Concurrent;
    using Pelberia.Baseball.Core;
    using Pelberia.Baseball.Data.Contracts;
    using Pelberia.Baseball.Resources.Core;
    using Pelberia.Baseball.DataContracts;
    using Pelberia.Baseball.Data.Provider;
    using Pelberia.Baseball.Configuration;
    using Pelberia.Baseball.Model.DataFilters;
    using Pelberia.Baseball.Model.MultiGame;
    using Pelberia.Api.Commands;
    using Pelberia.Baseball.Core.Services;

    using Sql = Pelberia.Data;

    using Model = Pelberia.Baseball.Model;
    using Pelberia.Common.Equality;
    using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

    /// <summary>
    /// Uses the base class's data provider, data mapper and assets service, and adds the multi-game
    /// event pipeline on top of the base game queries.
    /// </summary>
    public sealed class SynergyGamesDataService : GamesDataServiceBase,
        IGamesDataService
    {
        /// <summary>
        /// Supplies the IsBaseball flag, which chooses the sport for team game queries and the
        /// event types a report asks for.
        /// </summary>
        private readonly IConfigurationProvider _configurationProvider;

        internal SynergyGamesDataService(IBaseballDataProvider dataProvider,
            IAssetsDataService assetsDataService,
            Pelberia.Baseball.App.IApplicationStateProvider appStateProvider,
            Pelberia.Common.ITimeZonesProvider timeZonesProvider,
            IConfigurationProvider configurationProvider)
            : base(dataProvider, assetsDataService, timeZonesProvider)
        {
            ArgumentNullException.ThrowIfNull(dataProvider, nameof(dataProvider));
            ArgumentNullException.ThrowIfNull(appStateProvider, nameof(appStateProvider));
            ArgumentNullException.ThrowIfNull(timeZonesProvider, nameof(timeZonesProvider));
            ArgumentNullException.ThrowIfNull(configurationProvider, nameof(configurationProvider));

            _configurationProvider = configurationProvider;

            // The subscription handle is kept in _disposables, and each login notification
            // replaces the stored user.
            _disposables.Add(appStateProvider.LoggedIn
                .Subscribe(user =>
                {
                    CurrentUser = user;
                })
            );
        }

        /// <summary>
        /// Null until the first LoggedIn notification; GetFiltersGroupedData reads IsAdmin from it
        /// and each game build reads TrackMan access from it.
        /// </summary>
        private Model.User CurrentUser
        {
            get;
            set;
        }
        public async Task<IEnumerable<Pelberia.Baseball.Model.Games.Game>> SearchGames(
            Pelberia.Baseball.Model.DataSourceType source,
            Pelberia.Baseball.Model.Games.Season season,
            Pelberia.Baseball.Model.Games.Team team,
            int? month,
            CancellationToken cancellation = default)
        {
            // The team's games of the season are fetched; league, source and month are applied to
            // the returned games on the client.
            return (await GetGamesByTeam(team.Id.Id, _configurationProvider.IsBaseball, season.Id.Id, cancellation: cancellation))
                .Where(g =>
                    g.Season.League.Id.Id == season.League.Id.Id
                    && g.Season.Id.Id == season.Id.Id
                    && (g.AwayTeam.Team.Id.Id == team.Id.Id
                        || g.HomeTeam.Team.Id.Id == team.Id.Id)
                    && (source == DataSourceType.Unknown
                        || g.SourceInfo == null))
                .Where(g => !month.HasValue || g.Date.Month == month.Value);
        }

        /// <summary>
        /// Returns a materialized array, so callers can enumerate it more than once without another
        /// fetch.
        /// </summary>
        public async Task<IReadOnlyList<Model.Games.Game>> GetTeamSchedule(
            Model.EntityId teamId,
            Model.EntityId seasonId,
            CancellationToken cancellation = default)
        {
            // The team's games of the season, by date.
            var games = await GetGamesByTeam(teamId.Id, _configurationProvider.IsBaseball, seasonId.Id, cancellation: cancellation);

            return games
                .OrderBy(g => g.Date)
                .ToArray();
        }

        #region Multi game events IGamesDataService

        public async Task<IReadOnlyCollection<IMultiGameGame>?> SearchGames(DataFilter filter, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(filter, nameof(filter));

            // Only the filters marked as server filters go into the search expression, and " group
            // game" is appended to that expression.
            string descr = filter.Filters.Where(f => f.IsServerFilter).GetStringExpression();
            descr += " group game";

            var games = await _dataProvider.Games
                .Search(new[] { descr }, filter.DataSourceType.ToSynergyClient(), cancellationToken);

            // If the provider returns null, the null is passed on instead of an empty list.
            return games?
                .Select(g => _dataMapper.Map<DataContracts.Baseball.BatballGame>(g))
                .Select(MultiGameBuilder.BuildGame)
                .ToList();
        }

        public async Task<IEnumerable<IMultiGameGame>> GetMultiGameGames(string[] gameIds, CancellationToken cancellationToken = default)
        {
            return (await _dataProvider.Games.GetByIds(gameIds, cancellation: cancellationToken))
                .Select(_dataMapper.Map<DataContracts.Baseball.BatballGame>)
                .Select(MultiGameBuilder.BuildGame);
        }

        public async Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiGameEvents(DataFilter[] filters, 
            IProgress<string>? progressReporter = null, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(filters, nameof(filters));

            // A true result ends the call with the empty dictionary, before anything is loaded or
            // logged.
            if (GetFiltersGroupedData(filters, CurrentUser, out var filtersGroupedData, out var descr, out var multiGameEvents))
            {
                return multiGameEvents;
            }

            // The loading is wrapped in a logged action, and the data source types and expressions
            // of each group fill the template's two placeholders.
            return await DataServiceLogBase.LogDataAction(
                () => LoadMultiGameEventsInternal(filters, filtersGroupedData, progressReporter, cancellationToken),
                nameof(GetMultiGameEvents),
                descr + " {@DataSources} {@Expressions}", string.Join("\n", filtersGroupedData.Select(f => f.DataSourceType)),
                string.Join("\n", filtersGroupedData.Select(f => string.Join(";", f.Expressions))));
        }

        /// <summary>
        /// Returns true when there is nothing to load: no filter has a non-empty main player
        /// filter, or the joined player description is blank. In both cases multiGameEvents is the
        /// empty dictionary for the caller to return.
        /// </summary>
        internal static bool GetFiltersGroupedData(DataFilter[] filters, Model.User currentUser, out GroupedFilterInfo[] filtersGroupedData, out string? descr,
            out IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>> multiGameEvents)
        {
            multiGameEvents = new Dictionary<DataFilter, IEnumerable<IMultiGameGame>>();

            // Filters with an empty main player filter are dropped, and the rest form one group
            // per data source type. Example: two Local filters and one Remote filter give two
            // groups. currentUser must be set when any filter remains, because IsAdmin is read for
            // each group.
            filtersGroupedData = filters
                .Where(f => !f.MainPlayerFilter.IsEmpty)
                .GroupBy(f => f.DataSourceType)
                .Select(f => new GroupedFilterInfo(
                    f.Key, 
                    f.ToArray(), 
                    currentUser.IsAdmin))
                .ToArray();

            if (!filtersGroupedData.Any())
            {
                descr = null;
                return true;
            }

            // Built from every filter passed in, including any dropped by the grouping above.
            descr = string.Join(",", filters.Select(f => Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords.GetPlayerExpression(f.MainPlayerFilter.PlayerId, f.MainPlayerFilter.PlayerType, false)));

            if (string.IsNullOrWhiteSpace(descr))
            {
                return true;
            }

            return false;
        }

        private async Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> LoadMultiGameEventsInternal(DataFilter[] filters, GroupedFilterInfo[] filtersGroupedData, IProgress<string>? progressReporter = null, CancellationToken cancellation = default)
        {
            #region fill result

            progressReporter?.Report(string.Format(
                BusyIndicator.RetrievingEvents, filters.Length));

            // Shared by every group's progress callback, which updates them by ref through the
            // local function below.
            var allEventsTaken = 0;
            int allEventsTotal = 0;

            var sync = new object();

            void rep(Pelberia.Client.GetAllLoadProgress status)
            {
                ReportProgress(progressReporter, sync, ref allEventsTaken, status, ref allEventsTotal);
            }

            // One report request per group, all started before any is awaited. Keying the tasks by
            // group lets each returned event be traced back to a filter in that group.
            var eventsTasksByGroup = filtersGroupedData
                .ToDictionary(f => f, fd => _dataProvider.GameEvents.GenerateMultiGameReport(
                    fd.Expressions, 
                    fd.DataSourceType.ToSynergyClient(), 
                    GetEventTypes(_configurationProvider.IsBaseball), 
                    rep, cancellation));

            // Once all the tasks have finished, GetMultiGameDataFromEventReport can read .Result
            // without blocking, and a failed group throws here.
            await Task.WhenAll(eventsTasksByGroup.Values).ConfigureAwait(false);

            var games = await GetMultiGameDataFromEventReport(eventsTasksByGroup, cancellation);

            // Each input filter gets its own bag, so a filter with no events still appears in the
            // result with an empty sequence. The bags are concurrent because games are added from
            // parallel tasks.
            var result = filters.ToConcurentDictionary(f => f, a => new ConcurrentBag<IMultiGameGame>());

            await DataServiceLogBase.LogDataAction(
                () => BuildMultiGameEvents(games.Values, result, progressReporter),
                nameof(LoadMultiGameEventsInternal), "{@TotalGames}", games.Count);

            #endregion // fill result

            return await ProcessMultiGameEvents(filters, result, AssetsDataServiceBase, cancellation);
        }

        internal static async Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> ProcessMultiGameEvents(DataFilter[] filters, ConcurrentDictionary<DataFilter, ConcurrentBag<IMultiGameGame>> result, IAssetsDataServiceBase assetsDataService, CancellationToken cancellation)
        {
            // Collects the assets of every video event in every game across all the bags.
            var assets = result
                .Values.SelectMany(g => g).SelectMany(g => g.Events).OfType<Model.Games.IVideoEvent>().SelectMany(e => e.Assets)
                .ToArray();

            // The distinct ids of the assets' video components are tried first.
            var localVideoAssets = (
                    assets.SelectMany(a => a.AngleVideos).SelectMany(a => a.VideoComponents).Select(c => c.AssetId))
                .Distinct()
                .ToArray();

            // Without component ids, the angle videos' start asset ids are used instead.
            if (localVideoAssets.IsEmpty())
            {
                localVideoAssets = (
                        assets.SelectMany(a => a.AngleVideos).Select(c => c.StartAssetId))
                    .Distinct()
                    .ToArray();
            }

            // The update runs only when ids were found and the first filter's source is Local. A
            // missing filter or missing DataSourceFilter counts as Local.
            if (localVideoAssets.Any()
                && (filters.FirstOrDefault()?.DataSourceFilter?.DataSourceType ?? DataSourceType.Local) == DataSourceType.Local)
            {
                await assetsDataService.UpdateLocalRawVideoFileAssets(assets, localVideoAssets, cancellation);
            }

            // Copies the bags into a plain dictionary of sequences, keyed by the same filters.
            return result.ToDictionary(r => r.Key, r => r.Value.AsEnumerable());
        }

        /// <summary>
        /// Several group loads call back concurrently, so the running taken count and the largest
        /// total seen are updated in place through ref, under the shared lock. Example: taken 30
        /// then 20 with totals 200 and 150 gives 50 of 200, reported as 25.
        /// </summary>
        internal static void ReportProgress(IProgress<string>? progressReporter, object sync, ref int allEventsTaken, Pelberia.Client.GetAllLoadProgress status, ref int allEventsTotal)
        {
            lock (sync)
            {
                allEventsTaken += status.CurrentTaken;

                if (status.TotalCount > allEventsTotal)
                {
                    allEventsTotal = status.TotalCount;
                }

                double total = Math.Round((double)allEventsTaken / allEventsTotal * 100.0);

                // With nothing taken and no total yet, 0/0 gives NaN, which is reported as 100.
                if (double.IsNaN(total)) total = 100.0;

                progressReporter?.Report(string.Format(
                    BusyIndicator.EventsLoadingProgress,
                    total));
            }
        }

        private async Task<Dictionary<string, MultiGameEventsInfo>> GetMultiGameDataFromEventReport(Dictionary<GroupedFilterInfo, Task<IEnumerable<EventReportResult>>> eventsTasksByGroup, CancellationToken cancellationToken)
        {
            Dictionary<string, MultiGameEventsInfo > games = new ();

            // Only events that have both an item id and a game id count, and the game ids are
            // deduplicated so a single GetMultiGameGames call loads them all.
            var gameIds = eventsTasksByGroup.SelectMany(t => t.Value.Result)
                .Where(e => !string.IsNullOrEmpty(e.Item?.Id) && !string.IsNullOrEmpty(e.Item?.Game?.Id))
                .Select(e => e.Item!.Game!.Id).Distinct().ToArray();

            var gamesData = (await GetMultiGameGames(gameIds, cancellationToken)).ToArray();

            foreach (var groupTask in eventsTasksByGroup)
            {
                var events = groupTask.Value.Result;

                foreach (var eventReportResult in events)
                {
                    if (!string.IsNullOrEmpty(eventReportResult.Item?.Id)) // if empty - no data found - this dataFilter has no events
                    {
                        {
                            if (!string.IsNullOrEmpty(eventReportResult.Item?.Game?.Id))
                            {
                                // The first event seen for a game creates its entry, and later
                                // events from any group add to that same entry.
                                if (!games.TryGetValue(eventReportResult.Item.Game.Id, out var gameInfo))
                                {
                                    var game = (MultiGameGame?)gamesData.FirstOrDefault(mg => mg.Id.Id == eventReportResult.Item.Game.Id);

                                    // A game missing from the loaded data is logged and built from
                                    // the refs carried on the event itself, so its events are
                                    // still kept.
                                    if (game == null)
                                    {
                                        this.LogError(LogAreaBaseballClient.MultiGame,
                                            "Failed to load game data. Game Id = {id}", new object[] { eventReportResult.Item.Game.Id });
                                        game = MultiGameBuilder.BuildGame(_dataMapper.Map<DataContracts.GameRef>(eventReportResult.Item.Game),
                                            _dataMapper.Map<DataContracts.DocumentRef>(eventReportResult.Item.Sport),
                                            _dataMapper.Map<DataContracts.OwnerRef>(eventReportResult.Item.Owner));
                                    }

                                    gameInfo = new MultiGameEventsInfo(game);
                                    games.Add(eventReportResult.Item.Game.Id, gameInfo);
                                }

                                // Events is a set keyed on event Id, so an event that comes back
                                // from more than one group is stored only once.
                                var mapped = _dataMapper.Map<DataContracts.BatballEventEntity>(eventReportResult.Item);

                                gameInfo.Events.Add(mapped);

                                // The result's Id.Idd is an index into the group's Filters array
                                // and ties the event to the filter that produced it. Example: with
                                // group filters [A, B], Idd 1 selects B.
                                var f = groupTask.Key.Filters[(int)eventReportResult.Id.Idd];
                                gameInfo.DataFilters.Add(f);
                            }
                        }
                    }
                }
            }

            return games;
        }

        private async Task BuildMultiGameEvents(IReadOnlyCollection<MultiGameEventsInfo> games, IDictionary<DataFilter, ConcurrentBag<IMultiGameGame>> result,
            IProgress<string>? progressReporter = null)
        {
            var processedPitches = 0;
            // Progress is measured in pitches, so only events that carry a Pitch count toward the
            // total.
            var totalPitches = games.Sum(g => g.Events.Count(e => e.Pitch != null));

            var tasks = new List<Task>();

            foreach (var gameEventsInfo in games)
            {
                var fn = () =>
                {
                    // processedPitches is a captured local, so every task updates the same counter
                    // by ref.
                    BuildMultiGameEvents(gameEventsInfo, result, progressReporter, ref processedPitches, totalPitches);
                };

                // With a debugger attached, games are built one by one on the calling thread and
                // the task list stays empty.
                if (Debugger.IsAttached)
                {
                    fn();
                }
                else
                {
                    tasks.Add(Task.Run(() =>
                    {
                        fn();
                    }));
                }
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds one game from its events and adds it to the bag of every filter it matched, then
        /// reports overall pitch progress.
        /// </summary>
        private void BuildMultiGameEvents(MultiGameEventsInfo gameEventsInfo, IDictionary<DataFilter, ConcurrentBag<IMultiGameGame>> result, IProgress<string>? progressReporter, 
            ref int processedPitches, int totalPitches)
        {
            // The data source comes from whichever filter the set enumerates first; the set always
            // holds at least one, because its entry was created while adding a filter. Events are
            // passed in in-game order.
            var builder = new MultiGameBuilder(gameEventsInfo.DataFilters.First().DataSourceType, gameEventsInfo.Game,
                gameEventsInfo.Events.OrderBy(e => e.EventNumInGame), 
                Model.Games.Extensions.HasTrackManAccess(CurrentUser, gameEventsInfo.Game));

            // Runs before the game is added to any bag.
            builder.BuildGameDetails();

            // The same game instance goes into every bag it matched. Each key exists because
            // DataFilters come from the filters the bags were created for.
            foreach (var f in gameEventsInfo.DataFilters)
            {
                result[f]
                    .Add(gameEventsInfo.Game);
            }

            // Interlocked because several games are processed on parallel tasks.
            Interlocked.Add(ref processedPitches, gameEventsInfo.Events.Count(e => e.Pitch != null));

            // Example: 120 of 400 pitches gives 30. With no pitches at all, 0/0 gives NaN and 100
            // is reported.
            double total = Math.Round((double)processedPitches / totalPitches * 100.0);

            if (double.IsNaN(total)) total = 100.0;

            if (progressReporter != null)
            {
                progressReporter.Report(string.Format(
                        BusyIndicator.ProcessingEventsProgress, total));
            }
        }

        /// <summary>
        /// The kinds of events a multi-game (or multi-session) report asks for: every kind the
        /// multi-game model builds, balks only in baseball.
        /// </summary>
        internal static IEnumerable<LanvaLix.Baseball.Consolidated.Source.EventType> GetEventTypes(bool isBaseball)
        {
            var eventTypes = new List<LanvaLix.Baseball.Consolidated.Source.EventType>
            {
                LanvaLix.Baseball.Consolidated.Source.EventType.Pitch,
                LanvaLix.Baseball.Consolidated.Source.EventType.Pickoff,
                LanvaLix.Baseball.Consolidated.Source.EventType.Challenge,
                LanvaLix.Baseball.Consolidated.Source.EventType.Other,
                LanvaLix.Baseball.Consolidated.Source.EventType.InterruptionOfPlay,
                LanvaLix.Baseball.Consolidated.Source.EventType.AutomaticIntentionalWalk,
                LanvaLix.Baseball.Consolidated.Source.EventType.RunnerLeftEarly,
            };
            if (isBaseball)
            {
                eventTypes.Add(LanvaLix.Baseball.Consolidated.Source.EventType.Balk);
            }

            return eventTypes;
        }

        /// <summary>
        /// Collects, for one game, the filters it matched and its events while the report results
        /// are read, then passes them to the game builder.
        /// </summary>
        private sealed class MultiGameEventsInfo
        {
            /// <summary>
            /// A set, so a filter whose group returns several events for this game is recorded
            /// once.
            /// </summary>
            internal ISet<DataFilter> DataFilters { get; } = new HashSet<DataFilter>();

            /// <summary>
            /// Events are compared only by Id through the selector comparer, so two copies of an
            /// event with the same Id count as one.
            /// </summary>
            internal ISet<DataContracts.BatballEventEntity> Events { get; } = new HashSet<DataContracts.BatballEventEntity>(new SelectorEqualityComparer<DataContracts.BatballEventEntity, string?>(e => e.Id));

            internal MultiGameEventsInfo(MultiGameGame game)
            {
                Game = game;
            }

            internal MultiGameGame Game { get; }
        }

        #endregion // Multi game events IGamesDataService
    }
}
