using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

/// <summary>
/// Builds the leaderboard queries of a report row: the row's tag and play type under the active
/// filters, with the leaderboard's teams in place of the screen's team filter, one result row per
/// team (team report types) or per team and player (player report types).
/// </summary>
public class LeaderboardsExpressionsFactory : ILeaderboardsExpressionsFactory
{
    private readonly IReportExpressionsFactory _reportExpressionsFactory;

    public LeaderboardsExpressionsFactory(IReportExpressionsFactory reportExpressionsFactory)
    {
        _reportExpressionsFactory = reportExpressionsFactory;
    }

    public ReportExpressionDescriptor BuildMainExpressionDescriptor(IReportRow reportRow, ReportType reportType,
        ICompositeFilter compositeFilter, TeamFilter teamsFilter, bool withAdditionalStats)
    {
        var filters = GetFilters(compositeFilter, teamsFilter);
        var context = _reportExpressionsFactory.GetFilteringContext(filters, reportRow.Expression.Grouping, withAdditionalStats);

        var tagExpression = _reportExpressionsFactory.BuildTagExpression(reportRow.Expression.ReportExpression, context);
        var overallExpression = _reportExpressionsFactory.BuildOverallExpression(filters, context, takeAllFilters: true);
        var expression = $"( {tagExpression} ) and ( {overallExpression} )";

        var playQuery = GetPlayQuery(reportRow);
        if (!string.IsNullOrEmpty(playQuery))
        {
            expression += $" and ( {playQuery} )";
        }

        return new ReportExpressionDescriptor($"{expression} {GetGroups(reportType).ToGroupClause()}", null);
    }

    /// <summary>
    /// The games each leaderboard row played under the filters, whatever the tag and play type.
    /// </summary>
    public string BuildGamesPlayedExpression(IReportRow reportRow, ReportType reportType,
        ICompositeFilter compositeFilter, TeamFilter teamsFilter)
    {
        var filters = GetFilters(compositeFilter, teamsFilter);
        var context = _reportExpressionsFactory.GetFilteringContext(filters, reportRow.Expression.Grouping, false);
        var overallExpression = _reportExpressionsFactory.BuildOverallExpression(filters, context, takeAllFilters: true);

        return $"( {overallExpression} ) {GetGroups(reportType).ToGroupClause()}";
    }

    private static IReadOnlyCollection<IDataFilter> GetFilters(ICompositeFilter compositeFilter, TeamFilter teamsFilter) =>
        compositeFilter.GetActiveAndCurrentlyAvailableFilters()
            .Where(filter => filter is not TeamFilter)
            .Append(teamsFilter)
            .ToArray();

    /// <summary>
    /// The row's play type as the report grouped it: each of its play levels, from the root down,
    /// e.g. "plays.0 eq 102 and plays.1 eq 26"; none for a row of all plays.
    /// </summary>
    private static string GetPlayQuery(IReportRow reportRow)
    {
        if (reportRow.PlayTypeLevel == 0)
        {
            return null;
        }

        return string.Join(" and ", reportRow.Plays.TakeWhile(p => p > 0).Select((play, level) => $"plays.{level} eq {play}"));
    }

    private static IEnumerable<string> GetGroups(ReportType reportType)
    {
        yield return ExpressionGrouping.Team.ToColumnName(reportType.GetIsDefensive());

        if (!reportType.IsTeamType())
        {
            yield return ExpressionGrouping.Player.ToColumnName(reportType.GetIsDefensive());
        }
    }
}
