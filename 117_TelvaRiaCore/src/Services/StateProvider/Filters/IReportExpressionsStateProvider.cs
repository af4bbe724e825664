/*
 * Exposes one state message that carries the ReportPayload used for report filtering.
 */
using TelvaRia.Model.Reporting;
using Pelberia.Common;

namespace TelvaRia.Core.Services.StateProvider.Filters;

public interface IReportExpressionsStateProvider
{
    IStateMessage<ReportPayload> ReportFilterPayload { get; }
}
