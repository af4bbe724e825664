/*
 * Contract for an unpaged list of PitchSummaryReportResult built from expression strings and a
 * Source.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPitchSummaryReportCommands
    {
        Task<List<PitchSummaryReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
