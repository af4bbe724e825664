/*
 * Loads baseball games and their details from a data provider, maps the provider entities into
 * internal data contracts through a shared DataMapper and builds model Game objects from them. The
 * public load methods all funnel into the protected LoadGameDetails. It resolves a game id or
 * short alias, starts every needed provider query at once and awaits them together. It then hands
 * the results to GameBuilder, and builds each extra data source into a separate game with its own
 * merged player list. Each LoadGameDetails call overwrites the players, umpires and events kept in
 * instance fields, so those reflect the most recent load. Separate methods supply events for JSON
 * and CSV export.
 */
using AutoMapper;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Data.Contracts.Export;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.DataContracts.Operations;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Operations;
using LanvaLix.Operations.WorkflowConfigurations;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using BaseballGameUmpire = Pelberia.Baseball.DataContracts.Sport.BaseballGameUmpire;
using BatballEventEntity = Pelberia.Baseball.DataContracts.BatballEventEntity;
using Game = Pelberia.Baseball.Model.Games.Game;
using IVideoEvent = Pelberia.Baseball.Model.Games.IVideoEvent;
using PitchCameraLocation = Pelberia.Baseball.Model.Games.PitchCameraLocation;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// Abstract base; subclasses can override LoadGame and CreateGamePlayersBuilder, and the class
    /// implements IDisposable with a finalizer as a backup.
    /// </summary>
    public abstract class GamesDataServiceBase : IGamesDataServiceBase, IDisposable
    {
        protected readonly IBaseballDataProvider _dataProvider;
        protected readonly DataMapper _dataMapper;
        protected readonly ITimeZonesProvider _timeZonesProvider;
        protected readonly IAssetsDataServiceBase AssetsDataServiceBase;

        /// <summary>
        /// Released by Dispose(bool); because it is protected, subclasses can register their own
        /// disposables here so they are released with the service.
        /// </summary>
        protected readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Holds the mapped player array from the latest LoadGameDetails call, or null when the
        /// provider returned none; typed as object, so readers must cast.
        /// </summary>
        protected object _gamePlayers;
        protected object _gameUmpires;
        /// <summary>
        /// Set only when the latest load used DataSourceType.Pelberia; loads from other sources
        /// leave the previous value in place.
        /// </summary>
        protected object _pelberiaGameEvents;

        /// <summary>
        /// Events from the latest LoadGameDetails call whatever the source; null when no data
        /// source was requested. It holds a deferred mapping query, so each enumeration of
        /// GameEvents maps the provider entities again.
        /// </summary>
        private object _gameEvents;

        public object GameUmpires => this._gameUmpires;
        public object GameEvents => this._gameEvents;

        protected GamesDataServiceBase(IBaseballDataProvider dataProvider, IAssetsDataServiceBase assetsDataServiceBase, ITimeZonesProvider timeZonesProvider)
        {
            _dataProvider = dataProvider;
            AssetsDataServiceBase = assetsDataServiceBase;
            _timeZonesProvider = timeZonesProvider;

            // The mapper is the single DataMapper instance, shared with every other user of it.
            _dataMapper = DataMapper.Instance;
        }

        /// <summary>
        /// Runs only if Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~GamesDataServiceBase()
        {
            Dispose(disposing: false);
        }

        /// <summary>
        /// Fetches one game without players, events or annotations. It throws ArgumentNullException
        /// for a null or empty id, returns null when the provider finds no game and always applies
        /// user scopes.
        /// </summary>
        public async Task<Game> GetGameWithoutDetails(string gameId, CancellationToken cancellation = default)
        {
            if (string.IsNullOrEmpty(gameId))
                throw new ArgumentNullException(nameof(gameId));

            var response = await _dataProvider.Games.GetById(gameId,
                ignoreUserScopes: false,
                cancellation: cancellation);

            if (response == null)
                return null;

            var dbGame = _dataMapper.Map<DataContracts.Baseball.BatballGame>(response);

            return ModelBuilder.BuildGame(dbGame, _timeZonesProvider);
        }

        /// <inheritdoc cref="IGamesDataServiceBase.GetGamesByTeam"/>
        public async Task<IEnumerable<Game>> GetGamesByTeam(string teamId, bool isBaseball, string seasonId = null, DateTime? date = null,
            string opponentId = null, bool ignoreUserScopes = false, CancellationToken cancellation = default)
        {
            // The provider query returns games of any sport, so the result is filtered to games
            // whose sport id equals one of two fixed ids chosen by isBaseball.
            var currentSportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";
            var response = await _dataProvider.Games.GetByTeam(teamId, seasonId, date, opponentId, ignoreUserScopes, cancellation);

            // Select is deferred; mapping runs only when BuildGames enumerates the sequence.
            var dbGames = response
                .Where(g => g.Sport.Id == currentSportId)
                .Select(_dataMapper.Map<DataContracts.Baseball.BatballGame>);

            return ModelBuilder.BuildGames(dbGames, _timeZonesProvider);
        }

        /// <summary>
        /// Loads details into an existing game, passing its id and numeric iid so a Pelberia load
        /// can also read the game tracker. The Game built by the core method is not returned here.
        /// </summary>
        public async Task LoadGameDetails(
            bool ignoreUserScopes,
            Game game,
            DataSourceType source,
            IEnumerable<DataSourceType> additionalDataSourcesToLoad = null,
            bool includeTrackManFields = true,
            CancellationToken cancellation = default)
        {
            if (game == null)
                throw new ArgumentNullException(nameof(game));

            await LoadGameDetails(ignoreUserScopes, game.Id, game.Id.Iid, game, source, additionalDataSourcesToLoad, isLogger: true, includeTrackManFields, cancellation);
        }

        /// <summary>
        /// Loads a game by id or alias with no existing game object. Because no iid is passed, the
        /// tracker is never queried and the camera location stays Left.
        /// </summary>
        public async Task<Game> LoadGameWithDetails(
            bool ignoreUserScopes,
            string gameId,
            DataSourceType dataSource,
            IEnumerable<DataSourceType> additionalDataSourcesToLoad = null,
            bool isLogger = true,
            bool includeTrackManFields = true,
            CancellationToken cancellation = default)
        {
            if (string.IsNullOrEmpty(gameId))
                throw new ArgumentNullException(nameof(gameId));

            return await LoadGameDetails(ignoreUserScopes, gameId, null, null, dataSource, additionalDataSourcesToLoad, isLogger, includeTrackManFields, cancellation);
        }

        /// <summary>
        /// Passes no data source, so no events and no logging configuration are loaded; the game,
        /// players, umpires and, since the source is null, the annotation are fetched.
        /// </summary>
        public Task<Game> LoadGameWithPlayers(
            bool ignoreUserScopes,
            string gameId,
            CancellationToken cancellation = default)
        {
            if (string.IsNullOrEmpty(gameId))
                throw new ArgumentNullException(nameof(gameId));

            return LoadGameDetails(ignoreUserScopes, gameId, null, null,
                dataSource: null,
                additionalDataSourcesToLoad: null,
                isLogger: true,
                includeTrackManFields: true,
                cancellation: cancellation);
        }

        /// <summary>
        /// Same as LoadGameWithPlayers but for an existing game; its iid is passed, yet with a null
        /// source the tracker task yields null.
        /// </summary>
        public Task LoadGamePlayers(
            bool ignoreUserScopes,
            Game game,
            CancellationToken cancellation = default)
        {
            if (game == null)
                throw new ArgumentNullException(nameof(game));

            return LoadGameDetails(ignoreUserScopes,
                gameId: game.Id, gameIid: game.Id.Iid,
                game: game,
                dataSource: null,
                additionalDataSourcesToLoad: null,
                isLogger: true,
                includeTrackManFields: true,
                cancellation: cancellation);
        }

        /// <summary>
        /// Always exports events from the Pelberia source, passing the game's own IsBaseball flag;
        /// only a null game is rejected.
        /// </summary>
        public Task<(string JsonData, int EventCount)> ExportGameEventsAsJson(string baseUrl, Game game, string accessToken, CancellationToken cancellation = default)
        {
            if (game == null)
                throw new ArgumentNullException(nameof(game));

            return _dataProvider.GameEvents.GetGameEventsAsJson(baseUrl, game.Id, Datasource.Pelberia, accessToken, game.IsBaseball(), cancellation);
        }

        public async Task<IEnumerable<IEventEntity>> GetGameEventsForCsvExport(Game game, CancellationToken cancellation = default)
        {
            if (game == null)
                throw new ArgumentNullException(nameof(game));
            // Fails fast before any query starts if cancellation was already requested.
            cancellation.ThrowIfCancellationRequested();

            var dbEventsResp = _dataProvider.GameEvents.GetByGame(game.Id,
                Datasource.Pelberia,
                ignoreUserScopes: false,
                cancellation: cancellation);

            // The four queries start together without awaiting and are then awaited as one group;
            // a failure in any of them surfaces from WhenAll.
            var dbAwayTeamResp = _dataProvider.Teams.GetById(game.AwayTeam.Team.Id, cancellation: cancellation);
            var dbHomeTeamResp = _dataProvider.Teams.GetById(game.HomeTeam.Team.Id, cancellation: cancellation);
            var dbPlayersResp = _dataProvider.GamePlayers.GetByGame([game.Id], cancellation);

            await Task.WhenAll(dbEventsResp, dbAwayTeamResp, dbHomeTeamResp, dbPlayersResp);

            // Owner data goes onto the shared ExtendedExportData instance before the events are
            // returned; the event mapping below is deferred and runs only when the caller
            // enumerates the result, after these calls. The game's Owner, AwayTeam and HomeTeam
            // must be non-null.
            ExtendedExportData.Instance.SetGameOwnerTeamId(game.Owner.Team.Id);
            ExtendedExportData.Instance.SetTeamOwnerIds(dbAwayTeamResp.Result?.Owner?.Team?.Id, dbHomeTeamResp.Result?.Owner?.Team?.Id);
            ExtendedExportData.Instance.MapPlayersWithOwners(dbPlayersResp.Result?.Select(_dataMapper.Map<BatballGamePlayer>));

            // Only five event types pass, ordered by EventNumInGame; events of any other type are
            // left out of the export.
            return dbEventsResp.Result
                .Where(e =>
                    e.EventType == LanvaLix.Baseball.Consolidated.Source.EventType.Pitch
                    || e.EventType == LanvaLix.Baseball.Consolidated.Source.EventType.Play
                    || e.EventType == LanvaLix.Baseball.Consolidated.Source.EventType.PlateAppearance
                    || e.EventType == LanvaLix.Baseball.Consolidated.Source.EventType.Runner
                    || e.EventType == LanvaLix.Baseball.Consolidated.Source.EventType.Other)
                .OrderBy(e => e.EventNumInGame)
                .Select(e => _dataMapper.Map<BatballEventEntity>(e));
        }

        /// <summary>
        /// Core loader behind all public load methods. gameIid enables the tracker read, game is
        /// the optional model to update and dataSource selects which event stream is loaded; a null
        /// source loads the game, players, umpires and annotation only.
        /// </summary>
        protected async Task<Game> LoadGameDetails(
            bool ignoreUserScopes,
            string gameId, uint? gameIid,
            Game game,
            DataSourceType? dataSource,
            IEnumerable<DataSourceType> additionalDataSourcesToLoad,
            bool isLogger,
            bool includeTrackManFields = true,
            CancellationToken cancellation = default)
        {
            // Aliases and listed numeric ids become a canonical id here, so every query below uses
            // the resolved id rather than the caller's input.
            var gameNavigationId = GetGameIdByIdOrAbbr(gameId);
            gameId = (string)gameNavigationId;

            // Fetch all data from tables in one batch
            var loggingConfigurationTask = (isLogger && !ignoreUserScopes && dataSource == DataSourceType.Pelberia
                ? _dataProvider.Operations.GetLoggingConfiguration(gameId, cancellation)
                : Task.FromResult<BatballLoggerGameLoggingConfiguration>(null));

            // The logging configuration above is fetched only for a Pelberia logger load with user
            // scopes applied; otherwise a completed task with a null result is used, so its Result
            // can be read later without a check.
            var dbPlayersTask = _dataProvider.GamePlayers.GetByGame([gameId], cancellation);
            var dbUmpiresTask = _dataProvider.GameUmpires.GetByGame([gameId], cancellation);

            // Both stay null when no data source is requested, which is why later reads use the
            // null-conditional operator on them.
            Task<IEnumerable<BaseballEventEntity>> dbGameEventsTask = null;
            Tuple<DataSourceType, Task<IEnumerable<BaseballEventEntity>>>[] additionalGameEventsTasks = null;

            var tasks = new List<Task>
            {
                loggingConfigurationTask,
                dbPlayersTask,
                dbUmpiresTask
            };

            // If requested, fetch events for the current game as well as all additional games in one batch.
            // This is done because we do not need the current game in order to fetch all events anymore - using a datasource signature.
            if (dataSource != null)
            {
                // Converts the model source enum to the provider's source type. User scopes are
                // ignored for this query only when the caller asked to ignore them and the source
                // is LiveTrack.
                var sourceConsolidated = dataSource.Value.ToSynergyClientConsolidated();
                dbGameEventsTask = _dataProvider.GameEvents.GetByGame(gameId, sourceConsolidated, ignoreUserScopes && dataSource == DataSourceType.LiveTrack, cancellation);
                tasks.Add(dbGameEventsTask);

                if (additionalDataSourcesToLoad != null)
                {
                    // Each extra source becomes a pair of its DataSourceType and the running
                    // query, so results can later be keyed by source. Extra sources are queried
                    // only when a primary dataSource is set.
                    additionalGameEventsTasks = additionalDataSourcesToLoad
                        .Select((ds) => GetDataSourceEventsTask(gameId, ds, cancellation))
                        .ToArray();
                    tasks.AddRange(additionalGameEventsTasks.Select(t => t.Item2));
                }
            }

            // Goes through the virtual LoadGame, so a subclass can change how the game record
            // itself is fetched.
            var dbGameTask = LoadGame(gameId, game, cancellation);
            tasks.Add(dbGameTask);

            Task<GameTracker> dbGameTrackerTask = null;
            // The tracker query needs the numeric iid, so it is only considered for logger loads
            // that were given one.
            if (isLogger && gameIid != null)
            {
                // Only the Pelberia source reads a tracker. For other sources the null result
                // leaves the camera location at its default.
                dbGameTrackerTask = dataSource == DataSourceType.Pelberia
                    ? _dataProvider.Operations.TryGetGameTracker((uint)gameIid, cancellation)
                    : Task.FromResult<GameTracker>(null);
                tasks.Add(dbGameTrackerTask);
            }

            Task<LanvaLix.Annotation.BaseballTeamLoggerBaseballGameAnnotation> dbGameAnnotationTask = null;

            // Load game annotation only if requested or game doesn't contain cached annotation id
            if ((dataSource == null || dataSource.Value.SupportsAnnotations())
                && (game == null || game.AnnotationId.IsEmpty))
            {
                // A game that already carries an AnnotationId skips this query, leaving
                // dbGameAnnotationTask null.
                dbGameAnnotationTask = _dataProvider.GameAnnotations.GetByGame(gameId, cancellation);
                tasks.Add(dbGameAnnotationTask);
            }

            // Raw video files are looked up only for LiveTrack, and not as mandatory; other
            // sources get a completed null result.
            var dbAssetsTask = dataSource == DataSourceType.LiveTrack
                ? AssetsDataServiceBase.TryGetLocalRawVideoFiles(gameId, AggregateRootType.Game, mandatory: false, cancellation: cancellation)
                : Task.FromResult<IReadOnlyDictionary<string, string>>(null);

            tasks.Add(dbAssetsTask);

            // await all queued tasks at once
            await DataServiceLogBase.LogDataAction(() => Task.WhenAll(tasks.Where(t => t != null)), nameof(LoadGameDetails), $"Source={dataSource}, GameId={gameId}, {game}" + "{@GameId}", gameId);

            // Every Result read below belongs to a task the single WhenAll already completed, so
            // none of them blocks. For loads that skipped the logging query, the mapped value
            // comes from a null result.
            var dbLoggingConfiguration = _dataMapper.Map<BatBallLoggerGameLoggingConfiguration>(loggingConfigurationTask.Result);

            // Players and umpires are materialized with ToArray; the events stay a deferred query.
            var dbPlayers = dbPlayersTask.Result?.Select(_dataMapper.Map<BatballGamePlayer>).ToArray();
            var dbUmpires = dbUmpiresTask.Result?.Select(_dataMapper.Map<BaseballGameUmpire>).ToArray();
            var dbGameEvents = dbGameEventsTask?.Result?.Select(_dataMapper.Map<BatballEventEntity>);
            var localRawVideoFiles = dbAssetsTask.Result;

            // Ends up holding only the extra sources whose query returned at least one event. If
            // additionalDataSourcesToLoad lists a source twice, ToDictionary throws
            // ArgumentException.
            var dbAdditionalEventsDictionary = new Dictionary<DataSourceType, IEnumerable<BatballEventEntity>>();
            if (additionalGameEventsTasks != null && additionalGameEventsTasks.Any())
            {
                dbAdditionalEventsDictionary = additionalGameEventsTasks
                    .Where(t => t.Item2?.Result != null && t.Item2.Result.Any())
                    .ToDictionary(t => t.Item1, t => t.Item2.Result.Select(_dataMapper.Map<BatballEventEntity>));
            }

            // Overwrites the state from any earlier load, with null as well when nothing was
            // returned or no events were requested.
            _gamePlayers = dbPlayers;
            _gameUmpires = dbUmpires;
            _gameEvents = dbGameEvents;
            // Save pelberia events into property to make it accessible directly.
            if (dataSource == DataSourceType.Pelberia)
            {
                _pelberiaGameEvents = dbGameEvents;
                // Logs this instance's hash code as a warning under the "PelberiaData" tag.
                this.LogWarning("PelberiaData", $"LoadGameDetails.DataProviderBase hash code: {GetHashCode()}");
            }

            var dbGame = dbGameTask.Result;
            var dbGameAnnotation = _dataMapper.Map<Pelberia.Baseball.DataContracts.Annotations.BaseballTeamLoggerBaseballGameAnnotation>(dbGameAnnotationTask?.Result);
            var dbGameTracker = dbGameTrackerTask?.Result;

            // Left is the camera location whenever no tracker was read.
            var cameraLocation = PitchCameraLocation.Left;
            if (dbGameTracker != null)
            {
                // The tracker value is cast straight to PitchCameraLocation, so both must use the
                // same numeric values.
                cameraLocation = (PitchCameraLocation)dbGameTracker.CameraLocation;
            }

            // Builds or updates the main game from everything loaded; the builder may return null,
            // which is checked after the extra sources are processed.
            var gameUpdated = GameBuilder.LoadGameDetailsEx(game, dataSource, dbGame, dbGameAnnotation, cameraLocation, dbPlayers,
                dbUmpires, dbGameEvents, dbLoggingConfiguration, includeTrackManFields);

            // All queued tasks have finished, and nothing later adds to the list.
            tasks.Clear();

            //load players from data sources

            var additionalGames = new Dictionary<DataSourceType, Game>();
            // Each extra source gets its own Game built from the same game record, annotation,
            // camera location, umpires and logging configuration, but with that source's events, a
            // possibly merged player list and no existing game to update. For example, if two
            // extra sources both returned events, two games are built and keyed by those sources.
            foreach (var dataSourceEventsPair in dbAdditionalEventsDictionary)
            {
                // The mapper mode flag comes from the main game, falling back to false when the
                // builder returned null.
                var players = await GetPlayersFromDataSourceEvents(dataSourceEventsPair.Key, dbPlayers, dataSourceEventsPair.Value, gameUpdated?.SynergyPitchChartsMapperMode ?? false, cancellation);
                additionalGames[dataSourceEventsPair.Key] = GameBuilder.LoadGameDetailsEx(null, dataSourceEventsPair.Key, dbGame, dbGameAnnotation,
                                                                                          cameraLocation, players, dbUmpires, dataSourceEventsPair.Value,
                                                                                          dbLoggingConfiguration,
                                                                                          true);
            }

            // A missing game is reported as GameException rather than as a null return.
            if (gameUpdated == null)
                throw new GameException("Game not found");

            // Extra-source games with no events are dropped, so AdditionalDataSourceGames holds
            // only non-empty ones.
            gameUpdated.AdditionalDataSourceGames = additionalGames
                .Where(ads => ads.Value != null && ads.Value.Events.Any())
                .ToDictionary(ads => ads.Key, ads => ads.Value);

            if (localRawVideoFiles != null
                && localRawVideoFiles.Any())
            {
                gameUpdated.SetLocalRawVideoFiles(localRawVideoFiles);
            }

            // Runs on every load; for sources other than LiveTrack, localRawVideoFiles is null
            // here. Only events implementing IVideoEvent contribute assets.
            AssetsDataServiceBase.UpdateLocalRawVideoFileAssets(gameUpdated.Events.OfType<IVideoEvent>().SelectMany(e => e.Assets), localRawVideoFiles);

            return gameUpdated;
        }

        /// <summary>
        /// Starts the event query for one extra source at once, so it runs alongside the others
        /// before the shared await. User scopes are always applied for extra sources.
        /// </summary>
        private Tuple<DataSourceType, Task<IEnumerable<BaseballEventEntity>>> GetDataSourceEventsTask(string gameId, DataSourceType dataSource, CancellationToken cancellationToken)
        {
            return new Tuple<DataSourceType, Task<IEnumerable<BaseballEventEntity>>>(dataSource, _dataProvider.GameEvents.GetByGame(gameId, dataSource.ToSynergyClientConsolidated(), ignoreUserScopes: false, cancellationToken));
        }

        /// <summary>
        /// Only the three sources tested here reference players through external ids; for them, the
        /// ids found in their events are fetched and merged into the game's players. Any other
        /// source returns dbPlayers unchanged.
        /// </summary>
        private async Task<IEnumerable<BatballGamePlayer>> GetPlayersFromDataSourceEvents(DataSourceType dataSource, BatballGamePlayer[] dbPlayers,
            IEnumerable<BatballEventEntity> dbEvents,
            bool pelberiaPitchChartsMapperMode,
            CancellationToken cancellation = default)
        {
            if (dataSource == DataSourceType.PitchCharts || dataSource == DataSourceType.TrackMan || dataSource == DataSourceType.Track)
            {
                var externalPlayerIds = GetExternalGamePlayerIds(dbEvents);
                var apiExternalPlayers = await _dataProvider.GamePlayers.GetExternalById(externalPlayerIds, cancellation);
                var dbExternalPlayers = apiExternalPlayers.Select(_dataMapper.Map<BatballGamePlayer>).ToArray();
                return MergeExternalPlayers(dbPlayers, dbExternalPlayers, pelberiaPitchChartsMapperMode);
            }

            return dbPlayers;
        }

        /// <summary>
        /// Merges in two passes. First, each game player whose ReferenceId external id equals an
        /// external player's Id is kept, and its Player is replaced only when
        /// pelberiaPitchChartsMapperMode is set; game players without such a match are left out.
        /// Second, external players with an owner team and no ReferenceId are matched by exact
        /// first and last name; each one replaces the matched game player's Player and adds that
        /// game player once. Matched entries of dbPlayers are changed in place.
        /// </summary>
        internal static IEnumerable<BatballGamePlayer> MergeExternalPlayers(BatballGamePlayer[] dbPlayers, BatballGamePlayer[] dbExternalPlayers, bool pelberiaPitchChartsMapperMode)
        {
            // With no external players the game players pass through unchanged, even a null array;
            // otherwise dbPlayers must be non-null.
            if (dbExternalPlayers == null || dbExternalPlayers.Length == 0)
            {
                return dbPlayers;
            }

            var results = new List<BatballGamePlayer>();

            // Example: game player A has ReferenceId "e1" and B has none; external players are {Id
            // "e1"} and one with B's first and last names, an owner team and no ReferenceId. The
            // first pass keeps A, the second replaces B's Player and adds B, giving [A, B].
            foreach (var dbPlayer in dbPlayers)
            {
                var externalPlayerId = dbPlayer.Player.ExternalSourceIds.FirstOrDefault(s => s.Type == LanvaLix.Sport.ExternalSourceType.ReferenceId)?.Value;
                // A blank reference id never matches, because the check is part of the predicate
                // for every candidate.
                var matchingExternalPlayer = dbExternalPlayers.FirstOrDefault(ep => !string.IsNullOrWhiteSpace(externalPlayerId) && ep.Player.Id == externalPlayerId);

                if (matchingExternalPlayer == null)
                {
                    continue;
                }

                // Take over the name and other information from the external player for the current game
                if (pelberiaPitchChartsMapperMode) // PitchCharts needs to use data of the player itself because the opponent team contains the club players too.
                    dbPlayer.Player = matchingExternalPlayer.Player;

                results.Add(dbPlayer);
            }

            var externalPlayersWithoutMapping = dbExternalPlayers
                .Where(p => !string.IsNullOrWhiteSpace(p.Owner?.Team?.Id) && p.Player.ExternalSourceIds.All(s => !(s.Type == LanvaLix.Sport.ExternalSourceType.ReferenceId)))
                .Select(p => p.Player);

            foreach (var player in externalPlayersWithoutMapping)
            {
                // fallback using FirstName and LastName
                var matchingDbPlayer = dbPlayers.FirstOrDefault(p => p.Player.LastName == player.LastName && p.Player.FirstName == player.FirstName);

                if (matchingDbPlayer == null)
                {
                    continue;
                }

                // Take over the name and other information from the external player for the current game
                matchingDbPlayer.Player = player;

                // Keeps a game player from being added twice when the first pass or an earlier
                // name match already added it.
                if (results.All(r => r.Id != matchingDbPlayer.Id))
                {
                    results.Add(matchingDbPlayer);
                }
            }

            return results;
        }

        /// <summary>
        /// Collects every game player id the events reference: batter, catcher, action and
        /// substituted players, the eight defensive lineup positions, fielders of touches and the
        /// runners on base at the start of the event. Missing references add null, which is
        /// filtered at the end.
        /// </summary>
        internal static string[] GetExternalGamePlayerIds(IEnumerable<BatballEventEntity> dbEvents)
        {
            var playerIds = new List<string>();

            foreach (var dbEvent in dbEvents)
            {
                playerIds.Add(dbEvent.Batter?.GamePlayerRef?.Id);
                playerIds.Add(dbEvent.Catcher?.GamePlayerRef?.Id);
                playerIds.Add(dbEvent.ActionPlayer?.GamePlayerRef?.Id);
                playerIds.Add(dbEvent.ActionSubstitutedPlayer?.GamePlayerRef?.Id);

                var defensiveLineup = dbEvent.Defense?.Lineup;
                if (defensiveLineup != null)
                {
                    playerIds.Add(defensiveLineup.Pitcher?.GamePlayerRef?.Id);
                    playerIds.Add(defensiveLineup.FirstBase?.GamePlayerRef?.Id);
                    playerIds.Add(defensiveLineup.SecondBase?.GamePlayerRef?.Id);
                    playerIds.Add(defensiveLineup.ThirdBase?.GamePlayerRef?.Id);
                    playerIds.Add(defensiveLineup.ShortStop?.GamePlayerRef?.Id);
                    playerIds.Add(defensiveLineup.LeftField?.GamePlayerRef?.Id);
                    playerIds.Add(defensiveLineup.CenterField?.GamePlayerRef?.Id);
                    playerIds.Add(defensiveLineup.RightField?.GamePlayerRef?.Id);
                }

                if (dbEvent.Touches != null)
                {
                    playerIds.AddRange(dbEvent.Touches.Select(touch => touch.Fielder?.GamePlayerRef?.Id));
                }

                // Events without a starting runner configuration skip only the runner ids; the ids
                // already added for that event are kept.
                if (dbEvent.Runners?.RunnerConfigurationStart == null)
                    continue;

                playerIds.Add(dbEvent.Runners.RunnerConfigurationStart.RunnerOn1b?.GamePlayerRef?.Id);
                playerIds.Add(dbEvent.Runners.RunnerConfigurationStart.RunnerOn2b?.GamePlayerRef?.Id);
                playerIds.Add(dbEvent.Runners.RunnerConfigurationStart.RunnerOn3b?.GamePlayerRef?.Id);
            }

            // Example: two events both with batter "p1" and no catcher give ["p1"], since
            // duplicates collapse and the null and blank entries are removed.
            var results = playerIds.Distinct().Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
            return results;
        }

        /// <summary>
        /// Resolves a game id, a short alias or a numeric iid to an EntityId that pairs the string
        /// id with its numeric iid. A null or empty input resolves as "REF 1".
        /// </summary>
        public static EntityId GetGameIdByIdOrAbbr(string gameIdOrAbbr)
        {
            // if game id is empty, fall back to the default reference game
            if (string.IsNullOrEmpty(gameIdOrAbbr))
            {
                gameIdOrAbbr = "REF 1";
            }

            // Each alias and its matching string id return the same pair, so "REF 2" and
            // "573d75ad080cc2cbe8c2cc1b" both yield that id with 281216.
            switch (gameIdOrAbbr)
            {
                case "REF 1":
                case "573d75ad080cc2cbe8c2cc53":
                    return new EntityId("573d75ad080cc2cbe8c2cc53", 281272u);
                case "REF 2":
                case "573d75ad080cc2cbe8c2cc1b":
                    return new EntityId("573d75ad080cc2cbe8c2cc1b", 281216u);
                case "REF 3":
                case "573d75ae080cc2cbe8c2d1bb":
                    return new EntityId("573d75ae080cc2cbe8c2d1bb", 282656u);
                case "REF 4":
                case "573d70df080cc2cbe8bf3849":
                    return new EntityId("573d70df080cc2cbe8bf3849", 214842u);
                case "PO 1":
                case "573d75ae080cc2cbe8c2d31e":
                    return new EntityId("573d75ae080cc2cbe8c2d31e", 283011u);
                case "PO 2":
                case "573d75ad080cc2cbe8c2cced":
                    return new EntityId("573d75ad080cc2cbe8c2cced", 281426u);
                case "PO 3":
                case "573d75ae080cc2cbe8c2d085":
                    return new EntityId("573d75ae080cc2cbe8c2d085", 282347u);
                case "PO 4":
                case "573d75ae080cc2cbe8c2d2ac":
                    return new EntityId("573d75ae080cc2cbe8c2d2ac", 282897u);
                case "BALK 1":
                case "573d75ae080cc2cbe8c2d068":
                    return new EntityId("573d75ae080cc2cbe8c2d068", 282317u);
                case "BALK 2":
                case "573d75ae080cc2cbe8c2d393":
                    return new EntityId("573d75ae080cc2cbe8c2d393", 283128u);
                case "BALK 3":
                case "573d70df080cc2cbe8bf321f":
                    return new EntityId("573d70df080cc2cbe8bf321f", 213264u);
                case "DH 1":
                case "573d75ae080cc2cbe8c2d2ce":
                    return new EntityId("573d75ae080cc2cbe8c2d2ce", 282931u);
                case "PR 1":
                case "58248a3f35be47a927412840":
                    return new EntityId("58248a3f35be47a927412840", 362000u);
                case "TRACK":
                case "5ae86873da5c2a58a857a504":
                    return new EntityId("5ae86873da5c2a58a857a504", 527793u);
                case "KIBANA":
                case "5abe41274945cf6a4142938c":
                    return new EntityId("5abe41274945cf6a4142938c", 0u);
                case "NPB":
                case "5aaa669fda5c2a228c26aff1":
                    return new EntityId("5aaa669fda5c2a228c26aff1", 518223u);
                case "CV 1":
                case "5c4764ae11e744a3e870009d":
                    return new EntityId("5c4764ae11e744a3e870009d", 601215u);
                case "5f18909ee0962f87adcfaa23":
                    return new EntityId("5f18909ee0962f87adcfaa23", 734302u);
            }

            // Only the numbers listed in this second switch are recognized; for example "281216"
            // resolves like "REF 2", while an unlisted number falls through to the default below.
            if (uint.TryParse(gameIdOrAbbr, out var gameIid))
            {
                switch (gameIid)
                {
                    case 281272:
                        return new EntityId("573d75ad080cc2cbe8c2cc53", 281272u);
                    case 281216:
                        return new EntityId("573d75ad080cc2cbe8c2cc1b", 281216u);
                    case 282656:
                        return new EntityId("573d75ae080cc2cbe8c2d1bb", 282656u);
                    case 214842:
                        return new EntityId("573d70df080cc2cbe8bf3849", 214842u);
                    case 283011:
                        return new EntityId("573d75ae080cc2cbe8c2d31e", 283011u);
                    case 281426:
                        return new EntityId("573d75ad080cc2cbe8c2cced", 281426u);
                    case 282347:
                        return new EntityId("573d75ae080cc2cbe8c2d085", 282347u);
                    case 282897:
                        return new EntityId("573d75ae080cc2cbe8c2d2ac", 282897u);
                    case 282317:
                        return new EntityId("573d75ae080cc2cbe8c2d068", 282317u);
                    case 283128:
                        return new EntityId("573d75ae080cc2cbe8c2d393", 283128u);
                    case 213264:
                        return new EntityId("573d70df080cc2cbe8bf321f", 213264u);
                    case 282931:
                        return new EntityId("573d75ae080cc2cbe8c2d2ce", 282931u);
                    case 362000:
                        return new EntityId("58248a3f35be47a927412840", 362000u);
                }
            }

            // Any other input becomes the id with iid 0; for example "12345" gives
            // EntityId("12345", 0).
            return new EntityId(gameIdOrAbbr, 0u);
        }

        /// <summary>
        /// Fetches the game record with user scopes applied, whatever ignoreUserScopes value the
        /// load was given. Subclasses can override it to supply the game differently.
        /// </summary>
        public virtual async Task<BatballGame> LoadGame(string gameId, Game game, CancellationToken cancellationToken)
        {
            var rGame = await _dataProvider.Games.GetById(gameId, ignoreUserScopes: false, cancellation: cancellationToken);
            return _dataMapper.Map<BatballGame>(rGame);
        }

        /// <summary>
        /// Factory hook for the player builder; subclasses can override it to return a derived
        /// builder.
        /// </summary>
        protected virtual GamePlayersBuilder CreateGamePlayersBuilder(Game game, DataSourceType source, IEnumerable<BatballGamePlayer> rPlayers, IEnumerable<BaseballGameUmpire> rUmpires)
        {
            return new GamePlayersBuilder(game, source, rPlayers, rUmpires);
        }

        /// <summary>
        /// Releases everything registered in _disposables.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Suppresses the finalizer after disposing, so Dispose(bool) is not run a second time from
        /// it.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
