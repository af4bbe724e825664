/*
 * Contract for unpaged PitchCountReportResult lists built from expression strings and a Source.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPitchCountReportCommands
    {
        Task<List<PitchCountReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
        /// <summary>
        /// Same parameters as GenerateReport; the method name alone selects this variant.
        /// </summary>
        Task<List<PitchCountReportResult>> GenerateFielderCountReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
