/*
 * Fills in missing team names on heat-map shot players, using the players fetched for the team
 * selected in the current composite filter.
 */
using Pelberia;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Core.Services;

/// <summary>
/// PlayersEnricher class.
/// </summary>
public class PlayersEnricher : IPlayersEnricher
{
    private readonly IDataProvider _dataProvider;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;

    /// <summary>
    /// PlayersEnricher constructor.
    /// </summary>
    /// <param name="dataProvider">instance of <see cref="IDataProvider"/> interface.</param>
    /// <param name="tagReportsStateProvider">instance of <see cref="ITagReportsStateProvider"/> interface.</param>
    public PlayersEnricher(IDataProvider dataProvider, ITagReportsStateProvider tagReportsStateProvider)
    {
        _dataProvider = dataProvider;
        _tagReportsStateProvider = tagReportsStateProvider;
    }

    /// <inheritdoc />
    public async Task PopulateMissingTeamNames(IReadOnlyCollection<HeatMapShotPlayer> players)
    {
        var filter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
        TeamFilter teamFilter = filter.GetChildFilter<TeamFilter>();
        // The last argument is the negation of the team filter's Defensive flag.
        var teamPlayers = await _dataProvider.GetPlayersWithStats(teamFilter.LeagueId, teamFilter.SeasonId,
            teamFilter.CompetitionId, teamFilter.TeamId, !teamFilter.Defensive);

        // Keyed by the numeric id part; ToDictionary throws if two fetched players share the same
        // id.
        var teamNamesDictionary = teamPlayers.ToDictionary(p => p.Id.Iid, p => p.Team.Name);

        // Only players whose id was fetched and whose team name is null or empty are changed, in
        // place; existing names are kept.
        players.Where(player => teamNamesDictionary.ContainsKey(player.iPlayerId) &&
                                string.IsNullOrEmpty(player.strTeamName))
            .DoNow(player => player.strTeamName = teamNamesDictionary[player.iPlayerId]);
    }
}
