/*
 * Builds leaderboard query expressions from a report row, report type, composite filter and team
 * filter: a descriptor for the main report and a plain string for games played.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

public interface ILeaderboardsExpressionsFactory
{
    /// <summary>
    /// Takes the same inputs as BuildGamesPlayedExpression plus withAdditionalStats, and returns a
    /// descriptor instead of a string.
    /// </summary>
    ReportExpressionDescriptor BuildMainExpressionDescriptor(IReportRow reportRow,
        ReportType reportType,
        ICompositeFilter compositeFilter,
        TeamFilter teamsFilter,
        bool withAdditionalStats);

    string BuildGamesPlayedExpression(
        IReportRow reportRow,
        ReportType reportType,
        ICompositeFilter compositeFilter,
        TeamFilter teamsFilter);
}
