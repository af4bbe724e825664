/*
 * Contract for loading leaderboard reports asynchronously for a team filter and a composite
 * filter, with progress reporting and optional cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

/// <summary>
/// Provides leaderboards reports
/// </summary>
public interface ILeaderboardReportProvider
{
    /// <summary>
    /// withAdditionalStats toggles extra statistics, and the token defaults to none, so callers may
    /// omit cancellation.
    /// </summary>
    Task<IReadOnlyCollection<CustomReport>> LoadLeaderboardReports(ReportType reportType,
        TeamFilter teamsFilter, ICompositeFilter compositeFilter, bool withAdditionalStats,
        Action<double> percentageChangeCallback, CancellationToken token = default);
}
