/*
 * Generates Bip report results from a list of expression strings and a Source, returned whole as a
 * List rather than paged.
 */
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball;

public interface IBipReportCommands
{
    Task<List<BipReportResult>> GenerateReport(
        List<string> expressions,
        Source source,
        CancellationToken cancellationToken = default);
}
