/*
 * Fetches a tagging report for either a multi-report payload or a single report payload, with a
 * flag to limit it to root rows. It also builds a default-stage report from existing report data.
 */
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

public interface IReportProvider
{
    Task<TaggingReport> GetReport(MultiReportPayload reportPayload, bool rootRowsOnly, CancellationToken token);
    Task<TaggingReport> GetReport(ReportPayload payload, bool rootRowsOnly, CancellationToken token);
    TaggingReport CreateDefaultStageTaggingReport(TaggingReport reportData);
}
