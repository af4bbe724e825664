/*
 * Contract for plate appearance reports returned as unpaged lists, with an overload that also
 * takes EventType values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPlateAppearanceReportCommands
    {
        Task<List<PlateAppearanceReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
        /// <summary>
        /// This overload adds an EventType array between the source and the cancellation token; the
        /// other has no such filter parameter.
        /// </summary>
        Task<List<PlateAppearanceReportResult>> GenerateReport(List<string> expressions, Source source, EventType[] eventTypes, CancellationToken cancellationToken = default);
    }
}
