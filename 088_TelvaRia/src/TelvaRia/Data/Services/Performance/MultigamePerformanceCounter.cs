/*
 * Times a shot chart load for one team and logs the team id with the elapsed milliseconds.
 */
using System.Diagnostics;
using Serilog;
using Pelberia.HeatMap.Model;

namespace TelvaRia.Data.Services.Performance
{
    public class MultigamePerformanceCounter : PerformanceCounterBase<MultiGameShotsLoaderResult>, IMultigamePerformanceCounter
    {
        private const string MessageTemplate = $"Loading shot chart data for team: {{teamIid}}, took {{shotChartLoadTimeMs}} ms.";
        private readonly uint _teamIid;
        public MultigamePerformanceCounter(uint teamIid)
        {
            _teamIid = teamIid;
        }

        protected override int GetRowsCount(MultiGameShotsLoaderResult result)
        {
            // The row count is not part of this counter's log message, so zero is returned
            // whatever the result holds.
            return 0;
        }

        protected override void LogPerformance(int rowsCount, Stopwatch stopWatch)
        {
            Log.Information(MessageTemplate, _teamIid, stopWatch.ElapsedMilliseconds);
        }
    }
}
