/*
 * Loads per-game team stats for a team selection and either turns them into game facets or merges
 * them into game facets already on the filter. GamesDataType picks one of three loads: default
 * stats, play-type stats, or shot-type stats joined by game with shot-distance stats. Each load is
 * skipped when any existing game facet already holds that kind of data, so such a filter triggers
 * no request. All three paths end in one merge step keyed by GameId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Data.Services.Facets;

public class GamesFacetsService : IGamesFacetsService
{
    private readonly IGameStatsServiceFacade _gameStatsServiceFacade;

    public GamesFacetsService(IGameStatsServiceFacade gameStatsServiceFacade)
    {
        _gameStatsServiceFacade = gameStatsServiceFacade;
    }

    /// <summary>
    /// Chooses which stats PopulateFilter loads, so set it before calling. PlayTypes and ShotTypes
    /// have their own paths, and every other value takes the default path.
    /// </summary>
    public GamesDataType GamesDataType { get; set; }

    public async Task PopulateFilter(IDataFilter filter, ITeamSelection teamSelection = null, CancellationToken cancellationToken = default)
    {
        switch (GamesDataType)
        {
            case GamesDataType.PlayTypes:
                await PopulateFilterWithFacetsByPlayTypes(filter, teamSelection, cancellationToken);
                break;
            case GamesDataType.ShotTypes:
                await PopulateFilterWithFacetsByShotTypes(filter, teamSelection, cancellationToken);
                break;
            default:
                await PopulateFilterWithFacetsDefault(filter, teamSelection, cancellationToken);
                break;
        }
    }

    private async Task PopulateFilterWithFacetsDefault(IDataFilter filter, ITeamSelection teamSelection = null,
        CancellationToken cancellationToken = default)
    {
        // Returns early with no request if at least one game facet already has default data;
        // facets of other types are ignored by OfType.
        bool anyDataExist = filter.AllFacets.OfType<SelectableModel<BasketballGameStats>>()
            .Any(f => f.Model.HasDefaultData);

        if (anyDataExist)
        {
            return;
        }

        // The team selection must be non-null here; its league, season, competition, division and
        // team ids select the games.
        var teamGameStats = await _gameStatsServiceFacade.GetGameStats(
            teamSelection.LeagueId,
            teamSelection.SeasonId,
            teamSelection.CompetitionId,
            teamSelection.DivisionId,
            teamSelection.TeamId,
            cancellationToken);

        // Drops games missing either possession id, so they neither create facets nor update
        // existing ones.
        var gameStatsToPopulate = GetWithNotNullTeamStats(teamGameStats);
        UpsertFacets(filter, gameStatsToPopulate, (target, source) => target.PopulateFromDefaultStat(source));
    }

    private async Task PopulateFilterWithFacetsByPlayTypes(IDataFilter filter, ITeamSelection teamSelection = null,
        CancellationToken cancellationToken = default)
    {
        bool anyDataExist = filter.AllFacets.OfType<SelectableModel<BasketballGameStats>>()
            .Any(f => f.Model.HasPlayTypeData);

        if (anyDataExist)
        {
            return;
        }

        var teamGameStatsByPlayTypes = await _gameStatsServiceFacade.GetGameStatsByPlayTypes(
            teamSelection.LeagueId,
            teamSelection.SeasonId,
            teamSelection.CompetitionId,
            teamSelection.DivisionId,
            teamSelection.TeamId,
            cancellationToken);

        // Games without play-type data are dropped before merging.
        var gameStatsToPopulate = GetWithNotNullTeamPlayTypesStats(teamGameStatsByPlayTypes);
        UpsertFacets(filter, gameStatsToPopulate, (target, source) => target.PopulateFromPlayTypeStat(source));
    }

    private async Task PopulateFilterWithFacetsByShotTypes(IDataFilter filter, ITeamSelection teamSelection = null,
        CancellationToken cancellationToken = default)
    {
        bool anyDataExist = filter.AllFacets.OfType<SelectableModel<BasketballGameStats>>()
            .Any(f => f.Model.HasShotTypeData);

        if (anyDataExist)
        {
            return;
        }

        // Both requests start before either is awaited, so they run at the same time; if either
        // fails, the await on WhenAll throws and nothing is merged.
        var gameStatsByPlayTypeTask = _gameStatsServiceFacade.GetGameStatsByShotTypes(
            teamSelection.LeagueId,
            teamSelection.SeasonId,
            teamSelection.CompetitionId,
            teamSelection.DivisionId,
            teamSelection.TeamId,
            cancellationToken);

        var gameStatsByDistanceTask = _gameStatsServiceFacade.GetGameStatsByShotDistances(
            teamSelection.LeagueId,
            teamSelection.SeasonId,
            teamSelection.CompetitionId,
            teamSelection.DivisionId,
            teamSelection.TeamId,
            cancellationToken);

        await Task.WhenAll(gameStatsByPlayTypeTask, gameStatsByDistanceTask);

        // Reading Result here does not block, because WhenAll has already completed both tasks.
        var teamGameStatsByShotTypes = gameStatsByPlayTypeTask.Result;
        var teamGameStatsByDistances = gameStatsByDistanceTask.Result;

        var gameStatsToPopulate = GetWithNotNullTeamShotTypesStats(teamGameStatsByShotTypes);
        var gameStatsByDistances = GetWithNotNullTeamShotDistancesStats(teamGameStatsByDistances);

        // Indexes distance stats by game; ToDictionary throws if two distance records share a
        // GameId.
        var statsByShotDistancesDict = gameStatsByDistances.ToDictionary(s => s.GameId, s => s);

        // Copies distance data into matching shot-type stats first, so the later merge carries
        // both. For example, shot types for games 1, 2, 3 and distances for 2, 3, 4: games 2 and 3
        // gain distance data, game 1 goes on without it, and game 4 is dropped.
        foreach (var targetGameStat in gameStatsToPopulate.Where(s => statsByShotDistancesDict.ContainsKey(s.GameId)))
        {
            var sourceGameStat = statsByShotDistancesDict[targetGameStat.GameId];
            targetGameStat.PopulateFromShotDistanceStat(sourceGameStat);
        }

        UpsertFacets(filter, gameStatsToPopulate,
            (target, source) => target.PopulateFromShotTypeAndDistanceStat(source));
    }

    /// <summary>
    /// Empty input changes nothing. A filter with no facets gets new facets built from the stats;
    /// otherwise stats are merged by GameId into existing game facets, and stats for games that
    /// have no facet are not added.
    /// </summary>
    private void UpsertFacets(IDataFilter filter, IReadOnlyCollection<BasketballGameStats> statsToPopulate,
        Action<BasketballGameStats, BasketballGameStats> populateAction)
    {
        if (!statsToPopulate.Any())
        {
            return;
        }

        if (!filter.AllFacets.Any())
        {
            filter.CreateFacets(statsToPopulate);

            return;
        }

        // ToDictionary throws if two game facets share a GameId; facets of other types are left
        // out of the merge.
        var facetsDictionary = filter.AllFacets.OfType<SelectableModel<BasketballGameStats>>().ToDictionary(f => f.Model.GameId, f => f);

        foreach (var targetGameStat in statsToPopulate.Where(s => facetsDictionary.ContainsKey(s.GameId)))
        {
            var f = facetsDictionary[targetGameStat.GameId];
            // The action receives the facet's existing model as target and the new stat as source,
            // so the facet is updated in place.
            populateAction(f.Model, targetGameStat);
        }
    }

    private static BasketballGameStats[] GetWithNotNullTeamStats(IReadOnlyCollection<BasketballGameStats> gameStats)
    {
        return gameStats
            .Where(p => p.OpponentPossessionId != null && p.TargetPossessionId != null)
            .ToArray();
    }

    private static BasketballGameStats[] GetWithNotNullTeamPlayTypesStats(IReadOnlyCollection<BasketballGameStats> gameStats)
    {
        return gameStats
            .Where(p => p.HasPlayTypeData)
            .ToArray();
    }

    private static BasketballGameStats[] GetWithNotNullTeamShotTypesStats(IReadOnlyCollection<BasketballGameStats> gameStats)
    {
        return gameStats
            .Where(p => p.HasShotTypeData)
            .ToArray();
    }

    private static BasketballGameStats[] GetWithNotNullTeamShotDistancesStats(IReadOnlyCollection<BasketballGameStats> gameStats)
    {
        return gameStats
            .Where(p => p.HasShotDistanceData)
            .ToArray();
    }
}
