/*
 * Creates a timing counter for each load, with one method per kind of data: report sets, single
 * report rows, leaderboards and multi-game shot charts. Each call captures the filter context that
 * the counter later logs next to the measured time.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Reporting;
using System.Collections.Generic;

namespace TelvaRia.Data.Services.Performance
{
    public interface IPerformanceCounterFactory
    {
        IReportsPerformanceCounter GetReportsCounter(TeamFilterSelectionState teamSelectionState, string reportsSetKey);
        IReportsPerformanceCounter GetReportDetailsCounter(TeamFilterSelectionState teamSelectionState, string reportsSetKey);
        ILeaderboardPerformanceCounter GetLeaderboardCounter(IReadOnlyCollection<uint> teamIds, ReportType reportType, TeamFilterSelectionState teamSelectionState);
        IMultigamePerformanceCounter GetMultigameCounter(uint teamIid);
    }
}
