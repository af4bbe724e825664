/*
 * Gathers the tag-report channels on a message bus. It carries the active composite filter,
 * boolean states for app-state loading and for whether reports exist, and the name of the selected
 * report set. It also carries signals with no payload for customer-tag loading start and finish,
 * refresh request and completion, and PDF export.
 */
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.Filters;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public class MessageBusTagReportsStateProvider : ITagReportsStateProvider
{
    public MessageBusTagReportsStateProvider()
        : this(MessageBus.Current)
    {
    }

    public MessageBusTagReportsStateProvider(IMessageBus bus)
    {
        // Each channel is obtained with this provider type and its own property name, so channels
        // with the same payload type stay distinct.
        CompositeFilter = bus.GetStateMessage<ICompositeFilter, MessageBusTagReportsStateProvider>(nameof(CompositeFilter));
        AppStateLoadInProgress = bus.GetStateMessage<bool, MessageBusTagReportsStateProvider>(nameof(AppStateLoadInProgress));
        HasReports = bus.GetStateMessage<bool, MessageBusTagReportsStateProvider>(nameof(HasReports));
        ReportsSetSelected = bus.GetStateMessage<string, MessageBusTagReportsStateProvider>(nameof(ReportsSetSelected));
        CustomerTagsLoadStarted = bus.GetStateMessage<MessageBusTagReportsStateProvider>(nameof(CustomerTagsLoadStarted));
        CustomerTagsLoadFinished = bus.GetStateMessage<MessageBusTagReportsStateProvider>(nameof(CustomerTagsLoadFinished));
        // RefreshReports is the request and ReportsRefreshed the completion notice. They are
        // separate channels, and nothing here links the two.
        RefreshReports = bus.GetStateMessage<MessageBusTagReportsStateProvider>(nameof(RefreshReports));
        ReportsRefreshed = bus.GetStateMessage<MessageBusTagReportsStateProvider>(nameof(ReportsRefreshed));
        SaveToPdf = bus.GetStateMessage<MessageBusTagReportsStateProvider>(nameof(SaveToPdf));
    }

    public IStateMessage<ICompositeFilter> CompositeFilter { get; }
    public IStateMessage<bool> AppStateLoadInProgress { get; }
    public IStateMessage<bool> HasReports { get; }
    public IStateMessage<string> ReportsSetSelected { get; }
    public IStateMessage CustomerTagsLoadStarted { get; }
    public IStateMessage CustomerTagsLoadFinished { get; }
    public IStateMessage RefreshReports { get; }
    public IStateMessage ReportsRefreshed { get; }
    public IStateMessage SaveToPdf { get; }
}
