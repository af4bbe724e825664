/*
 * Factory contract in which each method returns a counter bound to the values passed in. Report
 * and report-detail counters share the IReportsPerformanceCounter contract, and leaderboard and
 * shot chart loads each have their own.
 */
using System.Collections.Generic;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Data.Services.Performance
{
    public interface IPerformanceCounterFactory
    {
        IReportsPerformanceCounter GetReportsCounter(TeamFilterSelectionState teamSelectionState,
            string reportsSetKey);

        IReportsPerformanceCounter GetReportDetailsCounter(TeamFilterSelectionState teamSelectionState,
            string reportsSetKey);

        ILeaderboardPerformanceCounter GetLeaderboardCounter(IReadOnlyCollection<uint> teamIds, ReportType reportType,
            TeamFilterSelectionState teamSelectionState);

        IMultigamePerformanceCounter GetMultigameCounter(uint teamIid);
    }
}
