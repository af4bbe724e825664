/*
 * Returns the leaderboard report provider to use for a given report row; the lookup is
 * synchronous.
 */
using TelvaRia.Core.ViewModels.DataPanel;

namespace TelvaRia.Core.Services.Reporting;

public interface ILeaderboardReportProviderFactory
{
    ILeaderboardReportProvider GetReportProvider(IReportRow reportRow);
}
