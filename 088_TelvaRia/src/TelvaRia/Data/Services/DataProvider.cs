/*
 * Wraps a web client's paged and single-result calls into model objects and caches each read as a
 * task in one dictionary keyed by string. Most reads go through Cached, which lets callers share a
 * running or finished request, and GetAll, which pages through results. Every response passes
 * Checked, which turns a failed response into an HttpRequestException. GetUserAndSetToken must run
 * first: it sets the client's access token and stores the user whose team id scopes the tag author
 * and saved state reads. Writes to application storage clear the whole cache, so the listings are
 * read again afterwards.
 */
using System.Collections.Concurrent;
using Pelberia.Client;
using Pelberia.HeatMap.Model.ServiceAPI.Contracts;
using Pelberia.HeatMap.Model.ServiceAPI.Services;
using TelvaRia.Data.Legacy.Services;
using TelvaRia.Model;
using TelvaRia.Model.AppStorage;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services
{
    using Api = LanvaLix;
    using AppStorage = LanvaLix.Config.AppStorage;
    using ApplicationId = LanvaLix.Config.ApplicationId;
    using CustomerTag = TelvaRia.Model.Games.CustomerTag;
    using User = TelvaRia.Model.User;

    /// <summary>
    /// The basketball program's data over the web client: leagues, seasons, teams, games, players,
    /// tags and reports from the basketball and sport services, saved report states in the team's
    /// application storage. Reads are cached per request until ClearCache; a call with ignoreCache
    /// goes to the server and refreshes the cached value.
    /// </summary>
    public class DataProvider : IDataProvider
    {
        /// <summary>
        /// This value is both the take of each page request and the end test in GetAll: a page
        /// shorter than this is taken as the last one.
        /// </summary>
        private const int PageSize = 500;

        private readonly ISynergyClient _client;
        private readonly IConfigurationProvider _configurationProvider;
        private readonly IDataProviderSerializer _serializer;
        /// <summary>
        /// Holds tasks rather than results, so callers asking for the same key while a request is
        /// in flight await that request instead of sending another.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task> _cache = new();
        /// <summary>
        /// Only GetRawAPI reads this, handing the token to an API object that is built outside the
        /// client.
        /// </summary>
        private string _accessToken;
        /// <summary>
        /// Null until GetUserAndSetToken succeeds, and null again after ClearCacheAndToken;
        /// UserTeamId and SaveReportsState read it.
        /// </summary>
        private User _user;

        public DataProvider(ISynergyClient client, IConfigurationProvider configurationProvider, IDataProviderSerializer serializer)
        {
            _client = client;
            _configurationProvider = configurationProvider;
            _serializer = serializer;
        }

        public async Task<User> GetUserAndSetToken(string accessToken, CancellationToken cancellationToken = default)
        {
            // The token reaches the client before the me request, so that request already carries
            // it. If the request fails, Result throws, and _user keeps its previous value while
            // the new token stays set.
            _client.SetAccessToken(accessToken);
            _accessToken = accessToken;
            var me = await _client.Security.Users.GetMeUser(cancellationToken);
            _user = ModelBuilder.BuildUser(Result(me));
            return _user;
        }

        public void ClearCache() => _cache.Clear();

        public void ClearCacheAndToken()
        {
            // The cache is cleared together with the token, so a later user never gets results
            // that were fetched under the previous one.
            ClearCache();
            _client.SetAccessToken(null);
            _accessToken = null;
            _user = null;
        }

        public T GetRawAPI<T>()
        {
            // Only the games API is offered, and any other type throws. Each call builds a new
            // instance from the current token and base address, so a later token change does not
            // reach instances already handed out.
            if (typeof(T) == typeof(IGamesAPI))
            {
                // The cast goes through object because C# does not convert a concrete type to a
                // type parameter directly.
                return (T)(object)new GamesAPI(new Uri(_configurationProvider.HeatMapApiBaseAddress), _accessToken);
            }

            throw new NotSupportedException($"No raw API of type {typeof(T).Name}.");
        }

        public Task<IEnumerable<League>> GetLeagues(CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder(), false, async () =>
                ModelBuilder.BuildLeagues(await GetAll((s, t) => _client.Basketball.BasketballLeagues.GetAll(s, t, cancellationToken))));

        public Task<IEnumerable<Season>> GetSeasons(EntityId leagueId, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("league", leagueId), false, async () =>
                ModelBuilder.BuildSeasons(await GetAll((s, t) => _client.Sport.Seasons.GetByLeague(leagueId, s, t, cancellationToken))));

        public Task<IEnumerable<Division>> GetDivisions(EntityId leagueId, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("league", leagueId), false, async () =>
                ModelBuilder.BuildDivisions(await GetAll((s, t) => _client.Basketball.BasketballDivisions.GetByLeague(leagueId, s, t, cancellationToken))));

        /// <summary>
        /// This uses the single-item Result overload: a failed response throws, and through Cached
        /// it leaves no entry for this team.
        /// </summary>
        public Task<Team> GetTeam(EntityId teamId, bool ignoreCache = false, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("team", teamId), ignoreCache, async () =>
                ModelBuilder.BuildTeam(Result(await _client.Basketball.BasketballTeams.Get(teamId.Id, cancellationToken))));

        public Task<IEnumerable<Team>> GetTeams(EntityId leagueId, bool ignoreCache = false, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("league", leagueId), ignoreCache, async () =>
                ModelBuilder.BuildTeams(await GetAll((s, t) => _client.Basketball.BasketballTeams.GetByLeague(leagueId, s, t, cancellationToken))));

        public Task<IEnumerable<Team>> GetTeams(IEnumerable<string> teamIds, bool ignoreCache, CancellationToken cancellationToken)
        {
            // The ids are copied once, so the cache key and the request see the same list even if
            // teamIds is a lazy sequence.
            var ids = teamIds.ToArray();
            return Cached(new CacheKeyBuilder().With("teams", ids), ignoreCache, async () =>
                ModelBuilder.BuildTeams(await GetAll((s, t) => _client.Basketball.BasketballTeams.Get(ids, s, t, cancellationToken))));
        }

        public Task<IEnumerable<Team>> GetTeamsWithStats(EntityId leagueId, EntityId divisionId, EntityId competitionId, EntityId seasonId, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("league", leagueId).With("division", divisionId).With("competition", competitionId).With("season", seasonId), false, async () =>
            {
                // IdsOf turns an empty division or competition id into a null list, while the
                // league and season ids are always sent.
                var request = new Api.Basketball.GetTeamsWithStatsRequest
                {
                    LeagueId = leagueId.Id,
                    SeasonId = seasonId.Id,
                    DivisionIds = IdsOf(divisionId),
                    CompetitionIds = IdsOf(competitionId)
                };
                return ModelBuilder.BuildTeams(Result(await _client.Basketball.BasketballTeams.GetTeamsWithStats(request, cancellationToken)));
            });

        public Task<IEnumerable<Competition>> GetCompetitions(EntityId leagueId, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("league", leagueId), false, async () =>
                ModelBuilder.BuildCompetitions(await GetAll((s, t) => _client.Basketball.BasketballCompetitions.GetByLeague(leagueId, s, t, cancellationToken))));

        public Task<IEnumerable<Conference>> GetConferences(EntityId leagueId, CancellationToken cancellationToken) =>
            Cached(new CacheKeyBuilder().With("league", leagueId), false, async () =>
                ModelBuilder.BuildConferences(await GetAll((s, t) => _client.Basketball.BasketballConferences.GetByLeague(leagueId, s, t, cancellationToken))));

        /// <summary>
        /// GetAll always passes both skip and take, so the fallbacks to 0 and PageSize are never
        /// taken from here.
        /// </summary>
        public Task<IEnumerable<CustomerTag>> GetCustomerTags(EntityId teamId, bool ignoreCache = false, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("team", teamId), ignoreCache, async () =>
                ModelBuilder.BuildTags(await GetAll((s, t) => _client.Basketball.CustomerTags.GetTagsByTeamAsync(teamId, s ?? 0, t ?? PageSize, cancellationToken))));

        /// <summary>
        /// All ids go in one request, not paged through GetAll. PossessionEventsCache calls this
        /// with ignoreCache set, so each of its calls reaches the server.
        /// </summary>
        public Task<IEnumerable<PossessionEvent>> GetPossessionEvents(IReadOnlyCollection<uint> eventIds, bool ignoreCache, CancellationToken cancellationToken) =>
            Cached(new CacheKeyBuilder().With("events", eventIds), ignoreCache, async () =>
                ModelBuilder.BuildPossessionEvents(await _client.Basketball.PossessionEvents.GetByiidsAsync(eventIds.ToList(), cancellationToken)));

        /// <summary>
        /// Each plain expression becomes a descriptor with a null pbps expression. Here ignoreCache
        /// defaults to true, unlike the reads, so reports are regenerated unless the caller passes
        /// false; the fresh result still replaces the cached one.
        /// </summary>
        public Task<List<CustomReport>> GenerateReport(List<string> reportExpressions, string gamesPlayedExpression = null, bool ignoreCache = true, CancellationToken cancellationToken = default) =>
            GenerateReportWithAdditionalStats(reportExpressions.Select(e => new ReportExpressionDescriptor(e, null)).ToList(),
                gamesPlayedExpression, ignoreCache, cancellationToken);

        /// <summary>
        /// The key joins each descriptor's two expressions with a bar. For example, ("a", null)
        /// gives "a|" and ("a", "b") gives "a|b", so the two get separate entries.
        /// </summary>
        public Task<List<CustomReport>> GenerateReportWithAdditionalStats(List<ReportExpressionDescriptor> reportExpressions, string gamesPlayedExpression = null, bool ignoreCache = true, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("expressions", reportExpressions.Select(e => e.EventsExpressionString + "|" + e.PbpsExpressionString).ToArray()).With("played", gamesPlayedExpression), ignoreCache, async () =>
            {
                var descriptor = new Api.Basketball.ReportExpressionsDescriptor
                {
                    Expressions = reportExpressions.Select(e => new Api.Basketball.ReportExpressionDescriptor
                    {
                        EventsExpressionString = e.EventsExpressionString,
                        PbpsExpressionString = e.PbpsExpressionString
                    }).ToList(),
                    GamesPlayedExpression = gamesPlayedExpression
                };
                var reports = await _client.Basketball.Reports.GeneratePbpsCombinedReport(descriptor, cancellationToken);
                return reports.Select(ModelBuilder.BuildCustomReport).ToList();
            });

        public Task<List<Player>> GetPlayers(EntityId teamId, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("team", teamId), false, async () =>
                (await GetAll((s, t) => _client.Basketball.Players.GetByTeam(teamId, s, t, cancellationToken))).Select(BuildPlayer).ToList());

        public Task<List<Player>> GetPlayersWithStats(EntityId leagueId, EntityId seasonId, EntityId competitionId, EntityId teamId, bool offense, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("league", leagueId).With("season", seasonId).With("competition", competitionId).With("team", teamId).With("offense", offense), false, async () =>
            {
                // The offense flag picks the endpoint, is also passed to it, and is part of the
                // key, so offensive and defensive lists are cached apart.
                var players = offense
                    ? await _client.Basketball.Players.GetPlayersWithStatsAsync(leagueId, competitionId, teamId, seasonId, offense, cancellationToken)
                    : await _client.Basketball.Players.GetDefensivePlayersAsync(leagueId, competitionId, teamId, seasonId, offense, cancellationToken);
                return players.Select(BuildPlayer).ToList();
            });

        /// <summary>
        /// An empty competition id is sent as null rather than as its id.
        /// </summary>
        public Task<List<Game>> GetGames(EntityId seasonId, EntityId teamId, EntityId competitionId = default, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("season", seasonId).With("team", teamId).With("competition", competitionId), false, async () =>
                ModelBuilder.BuildGames(await GetAll((s, t) => _client.Sport.Games.GetByTeam(teamId, seasonId, competitionId.IsEmpty ? null : competitionId.Id, skip: s, take: t, cancellationToken: cancellationToken))));

        /// <summary>
        /// Both the key and the request use the signed-in user's team; before GetUserAndSetToken
        /// that team id is null.
        /// </summary>
        public Task<List<User>> GetTagAuthors(CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("team", UserTeamId), false, async () =>
                ModelBuilder.BuildUsers(Result(await _client.Basketball.CustomerTags.GetTagAuthorsAsync(UserTeamId, cancellationToken))).ToList());

        /// <summary>
        /// Nothing is cached here: each call asks the server to build a new playlist and returns
        /// its id.
        /// </summary>
        public async Task<string> GeneratePlaylist(PossessionReportId reportDescriptor, string expression, FiltrationStatistic filtrationStatistic, int? limit = null, CancellationToken cancellationToken = default)
        {
            // The statistic is cast between the two enum types by numeric value, and the report id
            // is copied field by field; a null LineupIds stays null.
            var command = new Api.Basketball.GeneratePlaylist
            {
                Expression = expression,
                Statistic = (Api.Basketball.FiltrationStatistic)filtrationStatistic,
                ReportId = new Api.Basketball.PossessionReportId
                {
                    Idd = reportDescriptor.Idd, Leagueid = reportDescriptor.Leagueid, Seasonid = reportDescriptor.Seasonid,
                    Compid = reportDescriptor.Compid, Teamid = reportDescriptor.Teamid, Gameid = reportDescriptor.Gameid,
                    Playerid = reportDescriptor.Playerid, Period = reportDescriptor.Period, Shot = reportDescriptor.Shot,
                    JumperDistance = reportDescriptor.JumperDistance, Plays0 = reportDescriptor.Plays0, Plays1 = reportDescriptor.Plays1,
                    Plays2 = reportDescriptor.Plays2, Plays3 = reportDescriptor.Plays3, Plays4 = reportDescriptor.Plays4,
                    LineupIds = reportDescriptor.LineupIds?.ToList()
                },
                Take = limit
            };
            return Result(await _client.Basketball.Playlists.GeneratePlaylist(command, cancellationToken)).Id;
        }

        // Saved report states: one application storage file per state in the user's team folder.
        public async Task<string> SaveReportsState(ApplicationState appState, string fileId = null, CancellationToken cancellationToken = default)
        {
            // Userid is null when no user is signed in; Data holds the serialized state.
            var file = new AppStorage
            {
                Id = fileId,
                Appid = ApplicationId.AdvancedTaggingReport,
                Directoryname = PersistanceConstants.ReportsDirectory,
                Userid = _user?.Id.Id,
                Data = _serializer.Serialize(appState)
            };

            // A null fileId creates a new file and returns the id the server gives it. Otherwise
            // the file with that id is overwritten and the same id is returned.
            if (fileId == null)
            {
                fileId = Result(await _client.Config.ApplicationStorage.Create(file, cancellationToken));
            }
            else
            {
                // Result is called here only so that a failed update throws; its value is not
                // used.
                Result(await _client.Config.ApplicationStorage.Update(file, cancellationToken));
            }

            // The whole cache is cleared, so the saved state lists, which are cached under the
            // team key, are read again on their next call.
            ClearCache();
            return fileId;
        }

        public Task<List<ApplicationStateInfo>> GetSavedReportsStatesList(bool ignoreCache, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("team", UserTeamId), ignoreCache, async () =>
                (await GetTeamFiles(PersistanceConstants.ReportsDirectory, cancellationToken)).Select(file =>
                {
                    // A file whose data deserializes to null still yields an entry. The storage
                    // file's id and update time always overwrite whatever the data held.
                    var info = _serializer.Deserialize<ApplicationStateInfo>(file.Data) ?? new ApplicationStateInfo();
                    info.Id = file.Id;
                    info.Updated = file.Updated;
                    return info;
                }).ToList());

        public Task<IReadOnlyCollection<AppStorageEntry>> GetSavedLegacyReportsStatesList(bool ignoreCache, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("team", UserTeamId), ignoreCache, async () =>
                ModelBuilder.BuildAppStorageEntries(await GetTeamFiles(PersistanceConstants.LegacyReportsDirectory, cancellationToken)));

        public Task<List<AppStorageGroup>> GetSavedLegacyReportsGroups(bool ignoreCache, CancellationToken cancellationToken = default) =>
            Cached(new CacheKeyBuilder().With("team", UserTeamId), ignoreCache, async () =>
                (await GetTeamFiles(PersistanceConstants.LegacyReportsGroupsDirectory, cancellationToken)).Select(file =>
                {
                    // Groups work the same way: null data gives an empty group, and the file id
                    // always becomes the group's id.
                    var group = _serializer.Deserialize<AppStorageGroup>(file.Data) ?? new AppStorageGroup();
                    group.Id = file.Id;
                    return group;
                }).ToList());

        /// <summary>
        /// The stored data string is returned as is, without caching.
        /// </summary>
        public async Task<string> GetApplicationStateData(string id, CancellationToken cancellationToken = default) =>
            Result(await _client.Config.ApplicationStorage.Get(id, cancellationToken)).Data;

        public async Task DeleteSavedReportsState(string id, CancellationToken cancellationToken = default)
        {
            await _client.Config.ApplicationStorage.Delete(id, cancellationToken);
            // Clearing the cache here drops the deleted state from the cached lists.
            ClearCache();
        }

        /// <summary>
        /// Null while no user is signed in.
        /// </summary>
        private string UserTeamId => _user?.TeamId.Id;

        /// <summary>
        /// Reads every page of the directory for the team, under the same application id that
        /// SaveReportsState writes with.
        /// </summary>
        private async Task<List<AppStorage>> GetTeamFiles(string directory, CancellationToken cancellationToken) =>
            await GetAll((s, t) => _client.Config.ApplicationStorage.GetTeamData(ApplicationId.AdvancedTaggingReport, UserTeamId, directory, s, t, cancellationToken));

        /// <summary>
        /// The cached task of a call, keyed by the calling member and its arguments; a failed call
        /// is dropped from the cache so the next one asks the server again.
        /// </summary>
        private async Task<T> Cached<T>(string key, bool ignoreCache, Func<Task<T>> load)
        {
            // With ignoreCache the load always runs and its task replaces any entry. Otherwise an
            // existing task, finished or running, is reused, and load runs only when the key is
            // absent.
            var task = ignoreCache
                ? (Task<T>)(_cache[key] = load())
                : (Task<T>)_cache.GetOrAdd(key, _ => load());
            try
            {
                return await task;
            }
            catch
            {
                // The entry is removed only if it still holds this task, so an older failure does
                // not drop a newer request that an ignoreCache call stored under the same key.
                _cache.TryRemove(new KeyValuePair<string, Task>(key, task));
                throw;
            }
        }

        /// <summary>Reads every page of a paged call.</summary>
        private static async Task<List<T>> GetAll<T>(Func<int?, int?, Task<Api.PagedResponse<T>>> getPage)
        {
            var all = new List<T>();
            while (true)
            {
                // Skip is the number of items already read. With 1200 items the pages are 500, 500
                // and 200, which is three requests; with exactly 1000 items a fourth request
                // returns an empty page and ends the loop.
                var page = Result(await getPage(all.Count, PageSize));
                all.AddRange(page);
                if (page.Count < PageSize)
                {
                    return all;
                }
            }
        }

        /// <summary>
        /// A successful paged response with a null result counts as an empty page, which also ends
        /// GetAll.
        /// </summary>
        private static List<T> Result<T>(Api.PagedResponse<T> response) => Checked(response).Result ?? new List<T>();

        private static T Result<T>(Api.Response<T> response) => Checked(response).Result;

        private static Api.Response Result(Api.Response response) => Checked(response);

        /// <summary>
        /// A null response, or one flagged Failed, throws HttpRequestException with its errors
        /// joined by "; ". When there are no errors, the message is "No response.".
        /// </summary>
        private static TResponse Checked<TResponse>(TResponse response) where TResponse : Api.Response
        {
            if (response == null || response.Failed)
            {
                throw new HttpRequestException(string.Join("; ", response?.Errors ?? new List<string> { "No response." }));
            }

            return response;
        }

        /// <summary>
        /// An empty id becomes null, and any other id becomes a one-element array.
        /// </summary>
        private static string[] IdsOf(EntityId id) => id.IsEmpty ? null : new[] { id.Id };

        /// <summary>
        /// A player without a number gets 0.
        /// </summary>
        private static Player BuildPlayer(Api.Sport.Player player) => new(ModelBuilder.BuildEntityId(player))
        {
            FirstName = player.FirstName,
            LastName = player.LastName,
            Name = player.Name,
            Number = player.Number ?? 0
        };
    }
}
