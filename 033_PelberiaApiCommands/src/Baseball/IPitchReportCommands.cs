/*
 * Contract for pitch reports whose results carry a caller-chosen BatballEventEntity subtype,
 * offered both paged and unpaged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPitchReportCommands<TEventEntity> where TEventEntity : BatballEventEntity
    {
        /// <summary>
        /// Skip and take are required arguments here, though null is allowed since both are
        /// nullable.
        /// </summary>
        Task<PagedResponse<PitchReportResult<TEventEntity>>> GenerateReport(List<string> expressions, Source source, int? skip, int? take, CancellationToken cancellationToken = default);
        /// <summary>
        /// The server variant drops paging and returns a plain List.
        /// </summary>
        Task<List<PitchReportResult<TEventEntity>>> GenerateServerReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
