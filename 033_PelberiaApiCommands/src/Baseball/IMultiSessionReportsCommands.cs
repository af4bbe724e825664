/*
 * Contract for a paged PracticeEventReportResult query over expressions, a Source and an EventType
 * filter, with skip and take required and no defaults.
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
    public interface IMultiSessionReportsCommands
    {
        Task<PagedResponse<PracticeEventReportResult>> GenerateReport(List<string> expressions, Source source, EventType[] eventTypes, int? skip, int? take, CancellationToken cancellationToken = default);
    }
}
