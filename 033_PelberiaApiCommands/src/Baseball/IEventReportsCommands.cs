/*
 * Contract for a paged EventReportResult query driven by expression strings, a Source and an array
 * of EventType values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IEventReportsCommands
    {
        /// <summary>
        /// Skip and take carry no default here, so callers must pass them, null included.
        /// </summary>
        Task<PagedResponse<EventReportResult>> GenerateReport(List<string> expressions, Source source, EventType[] eventTypes, int? skip, int? take, CancellationToken cancellationToken = default);
    }
}
