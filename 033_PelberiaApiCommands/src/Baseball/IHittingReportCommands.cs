/*
 * Contract for an unpaged list of HittingReportResult built from expression strings and a Source.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball
{

    public interface IHittingReportCommands
    {
        Task<List<HittingReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
