/*
 * Loads a report row's leaderboard in batches of teams. The team filter's teams are split into
 * batches of TeamsPerRequest. For each batch, the expressions factory builds a main expression and
 * a games-played expression, and the data provider is asked for that batch's reports. Results are
 * appended in batch order, and progress is reported after each batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Reporting;

/// <summary>
/// Loads the leaderboard of one report row from the data server: the teams of the team filter are
/// asked for in batches, one report request a batch, so the progress is told after each batch and
/// a cancel stops the load between requests.
/// </summary>
public class LeaderboardReportProvider : ILeaderboardReportProvider
{
    /// <summary>
    /// For example, 25 teams make batches of 10, 10 and 5, so three requests are sent.
    /// </summary>
    public const int TeamsPerRequest = 10;

    private readonly IReportRow _reportRow;
    private readonly IDataProvider _dataProvider;
    private readonly ILeaderboardsExpressionsFactory _expressionsFactory;

    public LeaderboardReportProvider(IReportRow reportRow, IDataProvider dataProvider, ILeaderboardsExpressionsFactory expressionsFactory)
    {
        _reportRow = reportRow;
        _dataProvider = dataProvider;
        _expressionsFactory = expressionsFactory;
    }

    public async Task<IReadOnlyCollection<CustomReport>> LoadLeaderboardReports(ReportType reportType,
        TeamFilter teamsFilter, ICompositeFilter compositeFilter, bool withAdditionalStats,
        Action<double> percentageChangeCallback, CancellationToken token = default)
    {
        // Chunk leaves the last batch short; with no teams there are no batches, so no request is
        // sent, the callback never fires and the result is empty.
        var batches = teamsFilter.TeamsIds.Chunk(TeamsPerRequest).ToArray();
        var reports = new List<CustomReport>();

        for (var i = 0; i < batches.Length; i++)
        {
            // A cancel seen here throws before the next request and discards the reports gathered
            // so far.
            token.ThrowIfCancellationRequested();

            var batchFilter = WithTeams(teamsFilter, batches[i]);
            var mainExpression = _expressionsFactory.BuildMainExpressionDescriptor(_reportRow, reportType, compositeFilter, batchFilter, withAdditionalStats);
            var gamesPlayedExpression = _expressionsFactory.BuildGamesPlayedExpression(_reportRow, reportType, compositeFilter, batchFilter);

            reports.AddRange(await _dataProvider.GenerateReportWithAdditionalStats([mainExpression], gamesPlayedExpression, cancellationToken: token));

            // Progress after each batch: with three batches it reports 33.3, 66.7 and then 100.
            percentageChangeCallback?.Invoke(100.0 * (i + 1) / batches.Length);
        }

        return reports;
    }

    private static TeamFilter WithTeams(TeamFilter teamsFilter, IReadOnlyCollection<EntityId> teamIds)
    {
        // Copies league, season, competition, division, conference and defensive side, then swaps
        // in this batch's teams.
        var batchFilter = new TeamFilter
        {
            LeagueId = teamsFilter.LeagueId,
            SeasonId = teamsFilter.SeasonId,
            CompetitionId = teamsFilter.CompetitionId,
            DivisionId = teamsFilter.DivisionId,
            ConferenceId = teamsFilter.ConferenceId,
            Defensive = teamsFilter.Defensive
        };
        batchFilter.SetTeamsIds(teamIds);
        return batchFilter;
    }
}
