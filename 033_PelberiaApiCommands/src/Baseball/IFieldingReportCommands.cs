/*
 * Unpaged fielding report contract in which each of the four methods takes raw expression strings
 * and a Source and returns a List of FieldingReportResult.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IFieldingReportCommands
    {
        /// <summary>
        /// The method names match those of IFieldingPlaylistCommands, but input here is expressions
        /// rather than a descriptor and there is no paging.
        /// </summary>
        Task<List<FieldingReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
        Task<List<FieldingReportResult>> GenerateFielderReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
        Task<List<FieldingReportResult>> GenerateFielderDirectionReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
        Task<List<FieldingReportResult>> GenerateFielderExtraEffortReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
