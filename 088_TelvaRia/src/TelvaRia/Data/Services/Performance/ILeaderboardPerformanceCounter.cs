/*
 * Timing counter contract for leaderboard loads that return a read-only collection of custom
 * reports.
 */
using System.Collections.Generic;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Data.Services.Performance
{
    public interface ILeaderboardPerformanceCounter : IPerformanceCounterBase<IReadOnlyCollection<CustomReport>>
    {
    }
}
