/*
 * Loads baseball players and search suggestions from the baseball data provider and turns provider
 * records into the app's Player and search-result models. Role queries build a filter expression
 * from season, league and team ids, where the team clause targets the offensive or defensive side
 * by role. They keep the raw report rows in a per-instance cache keyed by the query's arguments,
 * so a repeated call skips the provider but still builds fresh models. The all-roles query runs
 * the five single-role queries concurrently and merges them, and suggestions ask for players and
 * teams at once, players first. GetPlayer resolves a boxscore report row to a player already held
 * in a lookup.
 */
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Mapper;

using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using LanvaLix;
using LanvaLix.Baseball;
using System.Threading;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model.DataFilters.Expressions;


namespace Pelberia.Baseball.Data.Service
{
    internal class PelberiaPlayersDataService : IPlayersDataService
    {
        private readonly DataMapper _dataMapper;
        private readonly IBaseballDataProvider _dataProvider;
        private readonly Core.Services.IConfigurationProvider _configurationProvider;

        /// <summary>
        /// Holds the materialized report rows of role queries, one entry per distinct cache key; it
        /// lives as long as this service instance and is emptied only by ClearCache.
        /// </summary>
        private readonly DataProviderCache _cache = new DataProviderCache();

        /// <summary>
        /// Only the data provider is required; a null configuration provider is tolerated because
        /// SportId checks it with a null-conditional.
        /// </summary>
        public PelberiaPlayersDataService(IBaseballDataProvider dataProvider, Core.Services.IConfigurationProvider configurationProvider, ITimeZonesProvider timeZonesProvider = null)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            _configurationProvider = configurationProvider;
            _dataMapper = DataMapper.Instance;
        }

        public async Task<IEnumerable<Player>> GetPlayers(string seasonId, string teamId, PlayerFilterType playerType, CancellationToken cancellationToken = new CancellationToken())
        {
            // The provider has a season-and-team query for pitchers and for batters; any other
            // role throws.
            var players = playerType switch
            {
                PlayerFilterType.Pitcher => await _dataProvider.Players.GetPitchers(seasonId, teamId, cancellationToken),
                PlayerFilterType.Batter => await _dataProvider.Players.GetBatters(seasonId, teamId, cancellationToken),
                _ => throw new Pelberia.NotSupportedException<PlayerFilterType>(playerType)
            };
            // ToArray maps every provider record once, here, rather than each time the caller
            // enumerates the result.
            return players.Select(FromApiPlayer).ToArray();
        }

        public async Task<IEnumerable<Player>> GetPlayers(EntityId seasonId, EntityId leagueId, EntityId teamId, DataSourceType datasource, DataFilterMode mode, CancellationToken cancellationToken = new CancellationToken())
        {
            // Each role query has its own cache entry, so a cache hit for one role does not cover
            // the others; if any of the five fails, awaiting WhenAll rethrows and no merged list
            // is returned.
            return (await Task.WhenAll(
                    GetPlayers(seasonId, leagueId, teamId, datasource, PlayerFilterType.Baserunner, mode, cancellationToken),
                    GetPlayers(seasonId, leagueId, teamId, datasource, PlayerFilterType.Batter, mode, cancellationToken),
                    GetPlayers(seasonId, leagueId, teamId, datasource, PlayerFilterType.Catcher, mode, cancellationToken),
                    GetPlayers(seasonId, leagueId, teamId, datasource, PlayerFilterType.Fielder, mode, cancellationToken),
                    GetPlayers(seasonId, leagueId, teamId, datasource, PlayerFilterType.Pitcher, mode, cancellationToken)))
                .SelectMany(player => player).Distinct().ToArray();
        }

        public async Task<IEnumerable<Player>> GetPlayers(EntityId seasonId, EntityId leagueId, EntityId teamId, DataSourceType datasource, PlayerFilterType playerType, DataFilterMode mode, CancellationToken cancellationToken = new CancellationToken())
        {
            // For example, season "s1", no league and team "t1" as batters give
            // "GetPlayers.<datasource>.s1..t1.Batters.<mode>"; an empty id leaves an empty
            // segment, so it cannot collide with a non-empty one. An unsupported role throws here,
            // before the cache or provider is touched.
            var cacheKey = $"GetPlayers.{datasource}.{seasonId.Id}.{leagueId.Id}.{teamId.Id}.{GetRoles(playerType)}.{mode}";

            var reportRows = _cache.Get<IEnumerable<LanvaLix.Baseball.EventPlayerReport<LanvaLix.Sport.BaseballPlayer>>>(cacheKey);
            // A null from the cache is treated as a miss.
            if (reportRows is null)
            {
                // The role's event report over the season, league and team (as the role's side);
                // a clause whose id is empty is left out.
                var clauses = new[]
                {
                    string.IsNullOrEmpty(seasonId.Id) ? "" : $"{ExpressionKeywords.Season} eq {seasonId.ToId()}",
                    string.IsNullOrEmpty(leagueId.Id) ? "" : $"{ExpressionKeywords.League} eq {leagueId.ToId()}",
                    string.IsNullOrEmpty(teamId.Id) ? "" : $"{GetOffOrDefensiveTeam(playerType)} eq {teamId.ToId()}"
                };
                // Only non-empty clauses are joined, so with league empty the result is "<season
                // clause> and offensiveteam eq ..." with no doubled "and"; with all three ids
                // empty the expression is empty.
                var expression = string.Join(" and ", clauses.Where(clause => clause.Length > 0));
                // The rows are materialized before caching so the cached value is a fixed array,
                // not a deferred query that would call the provider again when enumerated.
                reportRows = (await _dataProvider.Players.GetPlayerReport(playerType, expression, datasource.ToSynergyClient(), mode, cancellationToken)).ToArray();
                _cache.Set(cacheKey, reportRows);
            }

            // Players are rebuilt from the rows on every call, including cache hits.
            return reportRows
                .Select(eventPlayerReport => FromApiPlayer(eventPlayerReport.Item))
                .ToArray();
        }

        public async Task<IEnumerable<Player>> GetPlayers(IEnumerable<EntityId> ids, CancellationToken cancellationToken = new CancellationToken())
        {
            var result = (await _dataProvider.Players.GetById(ids.Select(id => id.Id), cancellationToken)).Select(FromApiPlayer).ToArray();
            return result;
        }

        /// <summary>
        /// The provider's player in the app's model: through its data contract (a baseball player
        /// keeps its baseball fields) and the model builder.
        /// </summary>
        private Player FromApiPlayer(LanvaLix.Sport.Player player) => _dataMapper.Map<DataContracts.Sport.Player>(player) switch
        {
            DataContracts.Sport.BatballPlayer batballPlayer => batballPlayer.BuildPlayer(),
            var sportPlayer => ModelBuilder.BuildPlayer(sportPlayer)
        };

        /// <summary>
        /// The first id is used only when a configuration provider is present and its IsBaseball is
        /// false; a null provider yields the second.
        /// </summary>
        private string SportId => _configurationProvider?.IsBaseball == false ? "5e1fac20b57e1521c892accb" : "570aaedc46c5d11de0f8c0bd";

        public Task<IEnumerable<Player>> SearchBatters(string term, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<Player>> SearchPitchers(string term, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<Player>> SearchFielders(string term, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<Player>> SearchBaserunners(string term, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<Player>> SearchCatchers(string term, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        public async Task<IEnumerable<TeamOrPlayerSearchResult>> SuggestTeamsAndPlayers(DataSourceType dataSource, PlayerFilterType playerType, string leagueId, string seasonId, string teamId, string searchText, int takePlayers, int takeTeams, CancellationToken cancellationToken = default)
        {
            // Both suggestion tasks start before either is awaited, so the two provider calls
            // overlap; the team query gets no team id.
            var teamResults = SuggestTeams(dataSource, playerType, leagueId, seasonId, searchText, takeTeams, cancellationToken);
            var playerResults = SuggestPlayers(dataSource, playerType, leagueId, seasonId, teamId, searchText, takePlayers, cancellationToken);
            // WhenAll returns results in array order, so players always precede teams in the
            // combined list, whichever finishes first.
            return (await Task.WhenAll([playerResults, teamResults])).SelectMany(result => result).ToArray();
        }

        private async Task<IEnumerable<TeamOrPlayerSearchResult>> SuggestPlayers(DataSourceType dataSource, PlayerFilterType playerType, string leagueId, string seasonId, string teamId, string searchText, int take, CancellationToken cancellationToken = default)
        {
            // The provider suggests players of the requested role only.
            var results = await _dataProvider.Players.Suggest(SportId, playerType.ToSynergyClient(), dataSource.ToSynergyClientConsolidated(), leagueId, seasonId, teamId, searchText, take, cancellationToken);
            // Each provider result is mapped to its baseball data contract before the model
            // builder turns the sequence into search results.
            return ModelBuilder.BuildPlayerSearchResults(results.Select(_dataMapper.Map<DataContracts.Baseball.PlayerSearchResult>));
        }

        private async Task<IEnumerable<TeamOrPlayerSearchResult>> SuggestTeams(DataSourceType dataSource, PlayerFilterType playerType, string leagueId, string seasonId, string searchText, int take, CancellationToken cancellationToken = default)
        {
            var results = await _dataProvider.Teams.Suggest(SportId, playerType.ToSynergyClient(), dataSource.ToSynergyClientConsolidated(), leagueId, seasonId, searchText, take, cancellationToken);

            return ModelBuilder.BuildTeamSearchResults(results.Select(_dataMapper.Map<DataContracts.Baseball.TeamSearchResult>));
        }

        /// <summary>
        /// The plural name feeds only the cache key, giving each role its own entry.
        /// </summary>
        private static string GetRoles(PlayerFilterType role) => role switch
        {
            PlayerFilterType.Catcher => "Catchers",
            PlayerFilterType.Fielder => "Fielders",
            PlayerFilterType.Pitcher => "Pitchers",
            PlayerFilterType.Baserunner => "Baserunners",
            PlayerFilterType.Batter => "Batters",
            _ => throw new Pelberia.NotSupportedException<PlayerFilterType>(role)
        };

        internal static Player GetPlayer(Dictionary<string, Player> lookup, PlayerFilterType playerType, LanvaLix.Baseball.Consolidated.Reports.EventBoxscoreReportResult reportRow)
        {
            // Batters, pitchers and baserunner rows whose Idd is not 0, 1 or 2 keep the row's main
            // player entry.
            LanvaLix.Baseball.Consolidated.Source.LineupEntry playerEntry = reportRow.Player;

            switch (playerType)
            {
                // For baserunners, Idd picks the occupied base: 0 reads the runner on first, 1 on
                // second, 2 on third.
                case PlayerFilterType.Baserunner when reportRow.Id.Idd == 0:
                    playerEntry = reportRow.On1B;
                    break;
                case PlayerFilterType.Baserunner when reportRow.Id.Idd == 1:
                    playerEntry = reportRow.On2B;
                    break;
                case PlayerFilterType.Baserunner when reportRow.Id.Idd == 2:
                    playerEntry = reportRow.On3B;
                    break;
                case PlayerFilterType.Fielder:
                    playerEntry = reportRow.Fielder;
                    break;
                case PlayerFilterType.Catcher:
                    playerEntry = reportRow.Catcher;
                    break;
            }

            // A missing entry or id is looked up as an empty key; when no player matches,
            // TryGetValue leaves player null and null is returned.
            lookup.TryGetValue(playerEntry?.Id ?? "", out var player);

            return player;
        }

        /// <summary>
        /// Drops all cached report rows, so the next role query for any key goes back to the
        /// provider; it completes synchronously.
        /// </summary>
        internal Task ClearCache()
        {
            _cache?.Clear();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fielding roles (fielder, pitcher, catcher) filter on the defensive team, and batting
        /// roles (batter, baserunner) on the offensive team.
        /// </summary>
        private static string GetOffOrDefensiveTeam(PlayerFilterType role) => role switch
        {
            PlayerFilterType.Fielder => "defensiveteam",
            PlayerFilterType.Pitcher => "defensiveteam",
            PlayerFilterType.Catcher => "defensiveteam",
            PlayerFilterType.Batter => "offensiveteam",
            PlayerFilterType.Baserunner => "offensiveteam",
            _ => throw new Pelberia.NotSupportedException<PlayerFilterType>(role)
        };
    }
}
