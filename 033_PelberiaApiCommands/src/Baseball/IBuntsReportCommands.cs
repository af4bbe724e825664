/*
 * Generates bunts report results from expression strings and a Source in a general and a fielder
 * form, both returned as whole lists.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball;

public interface IBuntsReportCommands
{
    Task<List<BuntsReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    
    Task<List<BuntsReportResult>> GenerateFielderBuntsReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
}
