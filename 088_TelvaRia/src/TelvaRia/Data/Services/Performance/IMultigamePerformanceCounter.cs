/*
 * Timing counter contract for multi-game shot loads that return a MultiGameShotsLoaderResult.
 */
using Pelberia.HeatMap.Model;

namespace TelvaRia.Data.Services.Performance
{
    public interface IMultigamePerformanceCounter : IPerformanceCounterBase<MultiGameShotsLoaderResult>
    {
    }
}
