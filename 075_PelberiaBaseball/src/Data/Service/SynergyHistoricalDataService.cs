/*
 * Builds players' season-and-team histories and lists the players of a filter's events, using the
 * baseball data provider. For histories, one roster request covers all players, then one seasons
 * request for their leagues and one teams request. The data contracts are mapped through the
 * shared DataMapper and ModelBuilder. Each player's History.Seasons is then rebuilt from those
 * stints. GetSecondaryPlayers sends the filter's server-side expression as a player report and
 * maps each row's item to a Player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// A player's history (the seasons and teams the player was rostered on) and the players of a
    /// role that a filter's events hold, over IBaseballDataProvider.
    /// </summary>
    public sealed class SynergyHistoricalDataService : IHistoricalDataService
    {
        private readonly IBaseballDataProvider _dataProvider;
        /// <summary>
        /// The shared mapper instance, used by both methods to map data contracts into models.
        /// </summary>
        private readonly DataMapper _dataMapper = DataMapper.Instance;

        public SynergyHistoricalDataService(IBaseballDataProvider dataProvider)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
        }

        public Task LoadPlayerHistory(Player player, PlayerFilterType playerType, DataSourceType datasource, DataFilterMode mode,
            CancellationToken cancellationToken = default)
        {
            // Wraps the single player in an array so both paths use the same loading.
            return LoadPlayersHistory([player], playerType, datasource, mode, cancellationToken);
        }

        /// <summary>
        /// Each player's roster stints give the team and league; every season of that league whose
        /// year falls within the stint is added to the player's history with the team.
        /// </summary>
        public async Task LoadPlayersHistory(Player[] players, PlayerFilterType playerType, DataSourceType datasource, DataFilterMode mode,
            CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(players);
            // With no players, or no usable rosters below, it returns early and leaves existing
            // histories as they are.
            if (players.Length == 0)
                return;

            // Rows missing a player, team or league are dropped, so the later Id reads cannot hit
            // null.
            var rosters = (await _dataProvider.Rosters.GetPlayerTeamHistory(players.Select(p => p.Id.Id).ToArray(), cancellationToken))
                .Where(r => r.Player != null && r.Team != null && r.League != null)
                .ToArray();
            if (rosters.Length == 0)
                return;

            // Distinct league ids let one request fetch every season the stints can match.
            var leagueIds = rosters.Select(r => r.League.Id).Distinct().ToArray();
            var seasons = ModelBuilder.BuildSeasons((await _dataProvider.Seasons.GetByLeagues(leagueIds, cancellation: cancellationToken))
                .Select(_dataMapper.Map<DataContracts.Sport.Season>))
                .ToArray();
            // Keyed by team id; a stint whose team is missing from the result is skipped below.
            var teams = ModelBuilder.BuildTeams((await _dataProvider.Teams.GetById(rosters.Select(r => r.Team.Id).Distinct(), cancellation: cancellationToken))
                .Select(_dataMapper.Map<DataContracts.Sport.Team>))
                .ToDictionary(t => t.Id.Id);

            foreach (var player in players)
            {
                // Each requested player's seasons are rebuilt from scratch.
                player.History.Seasons.Clear();
                foreach (var roster in rosters.Where(r => r.Player.Id == player.Id.Id))
                {
                    if (!teams.TryGetValue(roster.Team.Id, out var team))
                        continue;

                    // A latest or open-ended stint runs to the current year. Years are compared,
                    // not dates, so a stint from April 2018 to September 2020 takes the 2018, 2019
                    // and 2020 seasons.
                    var endYear = roster.IsLatest || roster.EndDate == default ? DateTime.Today.Year : roster.EndDate.Year;
                    foreach (var season in seasons.Where(s => s.League?.Id.Id == roster.League.Id && s.Year >= roster.StartDate.Year && s.Year <= endYear))
                    {
                        // Overlapping stints with the same team would otherwise add the same
                        // season twice.
                        if (!player.History.Seasons.Any(s => s.Season.Id == season.Id && s.Team.Id == team.Id))
                            player.History.Seasons.Add(season, team);
                    }
                }
            }
        }

        /// <summary>
        /// The players of the role in the events that the filter's server-side part selects.
        /// </summary>
        public async Task<IEnumerable<Player>> GetSecondaryPlayers(DataFilter filter, PlayerFilterType playerType, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(filter);

            // Only the server-side filters form the query expression.
            var expression = filter.Filters.Where(f => f.IsServerFilter).GetStringExpression();
            var report = await _dataProvider.Players.GetPlayerReport(playerType, expression, filter.DataSourceType.ToSynergyClient(), filter.Mode, cancellationToken);

            // Rows without an item are skipped. Distinct relies on Player's equality, and ToArray
            // runs the query once, so callers get a fixed set.
            return report
                .Where(row => row.Item != null)
                .Select(row => _dataMapper.Map<DataContracts.Sport.BatballPlayer>(row.Item).BuildPlayer())
                .Distinct()
                .ToArray();
        }
    }
}
