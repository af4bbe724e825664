/*
 * Builds a new counter on every call and passes the caller's filter state, keys or ids straight
 * through. The two report counters share one class and differ only in the message prefix placed
 * before the shared template.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Reporting;
using System.Collections.Generic;

namespace TelvaRia.Data.Services.Performance
{
    public class PerformanceCounterFactory : IPerformanceCounterFactory
    {
        public IReportsPerformanceCounter GetReportsCounter(TeamFilterSelectionState teamSelectionState, string reportsSetKey)
        {
            // This prefix becomes the start of a Serilog template, so any braces in it would be
            // parsed as placeholders.
            return new ReportsPerformanceCounter(teamSelectionState, reportsSetKey, $"Loading PCLA data");
        }

        public IReportsPerformanceCounter GetReportDetailsCounter(TeamFilterSelectionState teamSelectionState, string reportsSetKey)
        {
            return new ReportsPerformanceCounter(teamSelectionState, reportsSetKey, $"Loading incrementally PCLA data row");
        }

        public ILeaderboardPerformanceCounter GetLeaderboardCounter(IReadOnlyCollection<uint> teamIds, ReportType reportType, TeamFilterSelectionState teamSelectionState)
        {
            return new LeaderboardPerformanceCounter(teamIds, reportType, teamSelectionState);
        }

        public IMultigamePerformanceCounter GetMultigameCounter(uint teamIid)
        {
            return new MultigamePerformanceCounter(teamIid);
        }
    }
}
