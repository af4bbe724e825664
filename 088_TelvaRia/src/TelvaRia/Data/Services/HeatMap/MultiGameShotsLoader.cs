/*
 * Loads everything a multi-game shot heat map needs for one team, and times the whole load with a
 * performance counter. The games, court zone, team player and report event requests start in
 * parallel. Shot details wait for the games dictionary, and the defender lookup waits for both
 * shot details and team players. A MultigameLoadState holds progress flags and percentages, and
 * its Message is sent to the status callback while loading runs. Once every task finishes, the
 * shot details are joined to their games and players to build the result. A null games response
 * yields null.
 */
using TelvaRia.Data.Services.Performance;
using TelvaRia.Data.Services;
using TelvaRia.Model.Services;
using HeatMap.Model.Entities;
using Pelberia.HeatMap.Model;
using Pelberia.HeatMap.Model.ServiceAPI.Contracts;
using TelvaRia.Data.Extensions;
using System.Net;
using System.Reactive.Linq;
using TelvaRia.Model.HeatMap;
using ReactiveUI;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Data.Services.HeatMap
{
    public class MultiGameShotsLoader : IMultiGameShotsLoader
    {
        private readonly IRawAPIFactory _apiFactory;
        private readonly IPerformanceCounterFactory _performanceCounterFactory;

        public MultiGameShotsLoader(IRawAPIFactory apiFactory,
            IPerformanceCounterFactory performanceCounterFactory)
        {
            _apiFactory = apiFactory;
            _performanceCounterFactory = performanceCounterFactory;
        }

        public async Task<MultiGameShotsLoaderResult> Load(Action<string> status,
            MultiGameShotsLoaderInputSettings inputSettings,
            CancellationToken token = default)
        {
            // The counter is taken per team id, so every load for a team is measured under that
            // team's counter.
            return await _performanceCounterFactory.GetMultigameCounter(inputSettings.iPlayersTeamID)
                .ExecuteAndMeasure(async () => { return await LoadInternal(status, inputSettings, token); });
        }

        private async Task<MultiGameShotsLoaderResult> LoadInternal(Action<string> status,
            MultiGameShotsLoaderInputSettings inputSettings,
            CancellationToken token = default)
        {
            int loadPageCount = inputSettings.LoadPageCount;
            IGamesAPI gameApi = _apiFactory.GetRawAPI<IGamesAPI>();

            MultiGameShotsLoaderResult result = new MultiGameShotsLoaderResult();

            MultigameLoadState loadState = new MultigameLoadState();
            // Disposing the subscription when the block ends stops status updates as soon as the
            // load returns or throws.
            using (loadState.WhenAnyValue(ls => ls.Message).Subscribe(message => status(message)))
            {
                Task<Dictionary<uint, Game>> gamesDictionaryTask = GetGamesDictionary(gameApi, inputSettings, token)
                    .MonitorProgress(() => loadState.Games = true, () => loadState.Games = false);
                Task<CourtZoneStat[]> courtZoneStatsTask =
                    GetCourtZones(gameApi, inputSettings, token).MonitorProgress(() => loadState.CourtZones = true,
                        () => loadState.CourtZones = false);
                Task<List<global::HeatMap.Model.Entities.Player>> playersTask = GetTeamPlayers(gameApi, inputSettings, token)
                    .MonitorProgress(() => loadState.TeamPlayers = true, () => loadState.TeamPlayers = false);
                Task<ReportEvent[]> reportEventsTask =
                    GetReportEvents(gameApi, inputSettings, token).MonitorProgress(() => loadState.ReportEvents = true,
                        () => loadState.ReportEvents = false);

                // This continuation also runs when the games task faulted or returned null, and
                // then yields a null list instead of calling the API. The games task's own failure
                // still surfaces at the WhenAll await below.
                Task<List<GameShotDetails>> gamesDetailsTask = gamesDictionaryTask.ContinueWith(t =>
                    {
                        if (t.Status != TaskStatus.RanToCompletion || t.Result == null)
                            return Task.FromResult<List<GameShotDetails>>(null);

                        return GetGameShotDetails(gameApi, inputSettings, t.Result,
                            p => loadState.GamesShotsPercentage = p,
                            token);
                    }, token)
                    .Unwrap()
                    .MonitorProgress(() => loadState.GamesShotsPercentage = 0, null,
                        () => loadState.GamesShotsPercentage = 100);
                
                global::HeatMap.Model.Entities.Player[] teamPlayers = null;
                Task defensivePlayersTask = Task.WhenAll(gamesDetailsTask, playersTask).ContinueWith(task =>
                    {
                        if (task.Status != TaskStatus.RanToCompletion || gamesDetailsTask.Result == null)
                        {
                            // Returning the WhenAll task itself makes any fault or cancellation
                            // flow through Unwrap to the final await.
                            return task;
                        }

                        teamPlayers = playersTask.Result.ToArray();
                        // AddDefensivePlayers appends to playersTask.Result in place, so
                        // result.Players ends up containing the fetched defenders as well.
                        return AddDefensivePlayers(gameApi, inputSettings, gamesDetailsTask.Result, playersTask.Result,
                            p => loadState.DefensivePlayersPercentage = p,
                            token);
                    }, token)
                    .Unwrap()
                    .MonitorProgress(() => loadState.DefensivePlayersPercentage = 0, null,
                        () => loadState.DefensivePlayersPercentage = 100);
                
                // If any request faults or is cancelled, the exception is thrown here, before any
                // result is built.
                await Task.WhenAll(gamesDictionaryTask, courtZoneStatsTask, playersTask, reportEventsTask,
                    gamesDetailsTask, defensivePlayersTask);
                
                Dictionary<uint, Game> gamesDictionary = gamesDictionaryTask.Result;
                if (gamesDictionary == null)
                    return null;

                List<global::HeatMap.Model.Entities.Player> players = playersTask.Result;
                List<GameShotDetails> gameDetails = gamesDetailsTask.Result;
                List<Game> games = GetGameResults(gameDetails, gamesDictionary, players);

                result.CourtZoneStats = courtZoneStatsTask.Result;
                result.ReportEvents = reportEventsTask.Result;

                result.Games = games;
                result.GameDetails = gameDetails;
                result.Players = players;
                // Skip(1) removes the empty placeholder that GetTeamPlayers inserts at index 0;
                // Players keeps it.
                result.TeamPlayers = teamPlayers.Skip(1).ToArray();

                return result;
            }
        }

        private async Task<Dictionary<uint, Game>> GetGamesDictionary(IGamesAPI gameApi,
            MultiGameShotsLoaderInputSettings inputSettings,
            CancellationToken token)
        {
            // ToFilterIds turns an unset id of 0 into an empty filter, so a zero league or team id
            // adds no restriction.
            global::HeatMap.Model.Entities.Game[] games = await gameApi.GetGames(1,
                ToFilterIds(inputSettings.iLeagueID),
                ToFilterIds(),
                inputSettings.iLeagueID.GetCompetitionIids(inputSettings.iGameSubTypeID),
                ToFilterIds(inputSettings.iPlayersTeamID),
                inputSettings.iSeasonTagID,
                null,
                null,
                token);

            // ToDictionary throws if the API returns the same game id twice.
            return games?.ToDictionary(g => g.iGameID, g => g);
        }

        private Task<CourtZoneStat[]> GetCourtZones(IGamesAPI gameApi,
            MultiGameShotsLoaderInputSettings inputSettings,
            CancellationToken token)
        {
            return gameApi.GetCourtZoneStats(inputSettings.strCourtName,
                inputSettings.iLeagueID,
                inputSettings.iGameSubTypeID,
                inputSettings.iSeasonTagID,
                token);
        }

        private Task<ReportEvent[]> GetReportEvents(IGamesAPI gameApi,
            MultiGameShotsLoaderInputSettings inputSettings,
            CancellationToken token)
        {
            return gameApi.GetTeamReportEvents(inputSettings.iLeagueID, inputSettings.iPlayersTeamID, inputSettings.iGameSubTypeID, inputSettings.iSeasonTagID, token);
        }

        private async Task<List<global::HeatMap.Model.Entities.Player>> GetTeamPlayers(IGamesAPI gameApi,
            MultiGameShotsLoaderInputSettings inputSettings,
            CancellationToken token)
        {
            global::HeatMap.Model.Entities.Player[] players =
                await gameApi.GetTeamPlayers(new[] { inputSettings.iPlayersTeamID }, token);
            // A null roster is treated as a failed fetch, and LoadInternal's await rethrows the
            // exception.
            if (players == null)
                throw new WebException("Cannot fetch team's players.");

            List<global::HeatMap.Model.Entities.Player> playersList = new List<global::HeatMap.Model.Entities.Player>(players);
            // Inserting at index 0 puts the default Player first, and LoadInternal skips it when
            // it builds TeamPlayers.
            playersList.Insert(0, new global::HeatMap.Model.Entities.Player());
            return playersList;
        }

        /// <summary>
        /// A lone zero counts as "no filter". ToFilterIds() and ToFilterIds(0) give [],
        /// ToFilterIds(5) gives [5], and ToFilterIds(0, 5) is returned unchanged.
        /// </summary>
        internal static uint[] ToFilterIds(params uint[] ids)
        {
            if (ids == null || ids.IsEmpty())
                return [];

            return ids.Length == 1 && ids[0] == 0 ? [] : ids;
        }

        private async Task AddDefensivePlayers(IGamesAPI gameApi,
            MultiGameShotsLoaderInputSettings inputSettings,
            List<GameShotDetails> gameDetails,
            List<global::HeatMap.Model.Entities.Player> players,
            Action<double> progress,
            CancellationToken token)
        {
            int loadPageCount = inputSettings.LoadPageCount;

            // Gathers the nonzero ids from all three defender fields on every shot, each id once.
            uint[] defPlayerIDs = gameDetails
                .SelectMany(g => g.Shots)
                .SelectMany(s =>
                    new[] { s.iDefensePlayerID, s.iBigDefensePlayerID, s.iSmallDefensePlayerID }.Where(i => i != 0))
                .Distinct()
                .ToArray();

            // Only ids not yet in the players list are fetched, so team members are not requested
            // again.
            List<uint> defPlayers = defPlayerIDs
                .Where(pid => !players.Any(p => p.iPlayerId == pid))
                .ToList();
            List<uint[]> playersGroups = new List<uint[]>();
            // Splits the ids into requests of twice the page size. With LoadPageCount 10, 45 ids
            // become groups of 20, 20 and 5.
            while (defPlayers.Any())
            {
                uint[] playersGroup = defPlayers.Take(loadPageCount*2).ToArray();
                playersGroups.Add(playersGroup);
                defPlayers.RemoveRange(0, playersGroup.Length);
            }

            int progressCount = 0;
            List<Task<global::HeatMap.Model.Entities.Player[]>> plTasks = new List<Task<global::HeatMap.Model.Entities.Player[]>>();
            List<Task> continueTasks = new List<Task>();
            foreach (uint[] group in playersGroups)
            {
                Task<global::HeatMap.Model.Entities.Player[]> task = gameApi.GetPlayers(group, token);
                plTasks.Add(task);

                int localCount = group.Length;
                // The continuation runs however the request ends and adds the group size
                // atomically, because groups finish concurrently. The percentage uses the count of
                // all distinct defender ids: with 40 ids, a finished group of 20 reports 50.
                Task progressTask = task.ContinueWith(v =>
                {
                    int doneCount = Interlocked.Add(ref progressCount, localCount);
                    progress(doneCount / (double)defPlayerIDs.Length * 100);
                }, token);
                continueTasks.Add(progressTask);
            }

            // Awaiting the requests first surfaces any fetch failure. Awaiting the continuations
            // next ensures the last progress report is made before the method returns.
            global::HeatMap.Model.Entities.Player[][] plResults = await Task.WhenAll(plTasks);
            await Task.WhenAll(continueTasks);
            players.AddRange(plResults.SelectMany(v => v));
        }

        private async Task<List<GameShotDetails>> GetGameShotDetails(IGamesAPI gameApi,
            MultiGameShotsLoaderInputSettings inputSettings,
            Dictionary<uint, Game> gamesDictionary,
            Action<double> progress,
            CancellationToken token)
        {
            int loadPageCount = inputSettings.LoadPageCount;

            // Splits the game ids into pages of LoadPageCount. With a page of 10, 25 games become
            // groups of 10, 10 and 5.
            List<uint[]> gameIDGroups = new List<uint[]>();
            List<uint> gameIDs = gamesDictionary.Keys.ToList();
            while (gameIDs.Any())
            {
                uint[] gameIDGroup = gameIDs.Take(loadPageCount).ToArray();
                gameIDGroups.Add(gameIDGroup);
                gameIDs.RemoveRange(0, gameIDGroup.Length);
            }

            List<Task<GameShotDetails[]>> gdTasks = new List<Task<GameShotDetails[]>>();
            List<Task> continueTasks = new List<Task>();

            int progressCount = 0;
            foreach (uint[] group in gameIDGroups)
            {
                GameShotDetailsIncludeType includeType = GameShotDetailsIncludeType.DBGames |
                                                         GameShotDetailsIncludeType.BigsEvents |
                                                         GameShotDetailsIncludeType.Boxscore;
                // DBGames is dropped when every id in the group is already a key of
                // gamesDictionary, since those game records are already loaded.
                if (group.All(id => gamesDictionary.ContainsKey(id)))
                {
                    includeType = GameShotDetailsIncludeType.BigsEvents | GameShotDetailsIncludeType.Boxscore;
                }

                int localCount = group.Length;
                Task<GameShotDetails[]> task = gameApi.GetGameShotDetails(group,
                    Convert.ToInt32(inputSettings.iPlayersTeamID), inputSettings.iOffense, includeType, token);
                Task progressTask = task.ContinueWith(previousTask =>
                {
                    int doneCount = Interlocked.Add(ref progressCount, localCount);
                    // With 25 games, the groups of 10 and 10 finishing report 40 and then 80, and
                    // the last group of 5 reports 100.
                    progress(doneCount / (double)gamesDictionary.Count * 100);
                }, token);
                
                gdTasks.Add(task);
                continueTasks.Add(progressTask);
            }

            GameShotDetails[][] gdresults = await Task.WhenAll(gdTasks);
            await Task.WhenAll(continueTasks);

            List<GameShotDetails> gameDetails = new List<GameShotDetails>();
            // Null page results are skipped, and the rest are flattened into one list in group
            // order.
            gameDetails.AddRange(gdresults.Where(t => t != null).SelectMany(t => t));

            return gameDetails;
        }

        private List<Game> GetGameResults(List<GameShotDetails> gameDetails,
            Dictionary<uint, Game> gamesDictionary,
            List<global::HeatMap.Model.Entities.Player> players)
        {
            List<Game> games = new List<Game>();
            foreach (GameShotDetails gameDetail in gameDetails)
            {
                // The indexer throws KeyNotFoundException if a detail's game id is missing from
                // the dictionary.
                gameDetail.Game = gamesDictionary[gameDetail.iGameId];

                //initialize game shots
                gameDetail.Game.lstEvents = gameDetail.Shots.ToList();
                // Shots gets its own list, separate from lstEvents, even though both start with
                // the same shots.
                gameDetail.Game.Shots = gameDetail.Shots.ToList();
                gameDetail.Game.InitializeShots();

                // Shooter and from-player ids go into sets so that the roster filter below does
                // fast lookups.
                HashSet<uint> iPlayerIdsSet = gameDetail.Game.lstEvents.Select(e => e.iPlayerID).ToHashSet();
                HashSet<uint> iFromPlayerIdsSet = gameDetail.Game.lstEvents.Select(e => e.iFromPlayerID).ToHashSet();

                // Each game keeps only the players who shot or are named as the from-player in
                // that game.
                gameDetail.Game.Players = players.Where(p =>
                        iPlayerIdsSet.Contains(p.iPlayerId) ||
                        iFromPlayerIdsSet.Contains(p.iPlayerId))
                    .ToList();

                // The full list, including fetched defenders, is passed so the shots can resolve
                // players not in the game's filtered list.
                gameDetail.Game.UpdateGameShotsPlayers(players);

                games.Add(gameDetail.Game);
            }

            return games;
        }
    }
}
