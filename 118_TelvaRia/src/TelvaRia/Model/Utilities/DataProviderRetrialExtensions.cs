using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Model.Utilities;

/// <summary>
/// The filters' loads of leagues, seasons, divisions, competitions and teams, each tried again
/// through RetrialHelper; when every attempt fails an AttemptsExhaustedException carries the errors.
/// </summary>
public static class DataProviderRetrialExtensions
{
    public static Task<IEnumerable<League>> GetLeaguesWithRetry(this IDataProvider dataProvider, CancellationToken cancellationToken = default) =>
        RetrialHelper.Retry(() => dataProvider.GetLeagues(cancellationToken));

    public static Task<IEnumerable<Season>> GetSeasonsWithRetrial(this IDataProvider dataProvider, EntityId leagueId, CancellationToken cancellationToken = default) =>
        RetrialHelper.Retry(() => dataProvider.GetSeasons(leagueId, cancellationToken));

    public static Task<IEnumerable<Division>> GetDivisionsWithRetry(this IDataProvider dataProvider, EntityId leagueId, CancellationToken cancellationToken = default) =>
        RetrialHelper.Retry(() => dataProvider.GetDivisions(leagueId, cancellationToken));

    public static Task<IEnumerable<Competition>> GetCompetitionsWithRetry(this IDataProvider dataProvider, EntityId leagueId, CancellationToken cancellationToken = default) =>
        RetrialHelper.Retry(() => dataProvider.GetCompetitions(leagueId, cancellationToken));

    public static Task<IEnumerable<Team>> GetTeamsStatsWithRetrial(this IDataProvider dataProvider, EntityId leagueId, EntityId divisionId, EntityId competitionId, EntityId seasonId, CancellationToken cancellationToken = default) =>
        RetrialHelper.Retry(() => dataProvider.GetTeamsWithStats(leagueId, divisionId, competitionId, seasonId, cancellationToken));
}
