/*
 * Timing counter contract for loads that return a TaggingReport.
 */
using TelvaRia.Model.Reporting;

namespace TelvaRia.Data.Services.Performance
{
    public interface IReportsPerformanceCounter : IPerformanceCounterBase<TaggingReport>
    {
    }
}
