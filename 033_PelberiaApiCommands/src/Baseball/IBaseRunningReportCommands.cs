/*
 * Builds base-running report results from a list of expression strings against a Source. It
 * returns a plain List rather than a paged response.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IBaseRunningReportCommands
    {
        Task<List<BaseRunningReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
