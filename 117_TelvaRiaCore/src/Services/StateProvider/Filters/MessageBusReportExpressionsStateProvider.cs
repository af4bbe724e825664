/*
 * Holds two state messages on a ReactiveUI bus, one carrying a list of report expression strings
 * and one carrying a report payload; the parameterless constructor uses the shared
 * MessageBus.Current.
 */
using System.Collections.Generic;
using Pelberia.Common;
using TelvaRia.Model.Reporting;
using TelvaRia.Core.Services.StateProvider;

namespace TelvaRia.Core.Services.StateProvider.Filters;

public class MessageBusReportExpressionsStateProvider : IReportExpressionsStateProvider
{
    public MessageBusReportExpressionsStateProvider() : this(ReactiveUI.MessageBus.Current)
    {
    }

    public MessageBusReportExpressionsStateProvider(ReactiveUI.IMessageBus bus)
    {
        var parentKey = "ReportExpressions";
        var payloadKey = "ReportFilterPaylod";
        ReportExpressions = new MessageBusStateMessage<List<string>>(bus, $"{parentKey}.ReportExpressions");
        // This key resolves to "ReportFilterPaylod.ReportExpressions", so it differs from the list
        // message's "ReportExpressions.ReportExpressions" only by its prefix.
        ReportFilterPayload = new MessageBusStateMessage<ReportPayload>(bus, $"{payloadKey}.ReportExpressions");
    }

    public IStateMessage<List<string>> ReportExpressions { get; }

    public IStateMessage<ReportPayload> ReportFilterPayload { get; }
}
