/*
 * Publishes five progress channels on a message bus, each carrying ProgressMessageBase values that
 * start, update or end an operation identified by a Guid. GlobalProgressStateHolder subscribes to
 * all five and assigns each one an AppComponent.
 */
using ReactiveUI;
using TelvaRia.Core.Extensions;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public class GlobalProgressStateProvider : IGlobalProgressStateProvider
{
    public GlobalProgressStateProvider()
        : this(MessageBus.Current)
    {
    }

    public GlobalProgressStateProvider(IMessageBus bus)
    {
        // All channels share the same payload type, so they differ only by the provider type and
        // property name passed to GetStateMessage.
        IsLoggingIn = bus.GetStateMessage<ProgressMessageBase, GlobalProgressStateProvider>(nameof(IsLoggingIn));
        IsFetchingReports = bus.GetStateMessage<ProgressMessageBase, GlobalProgressStateProvider>(nameof(IsFetchingReports));
        IsGeneratingPlaylist = bus.GetStateMessage<ProgressMessageBase, GlobalProgressStateProvider>(nameof(IsGeneratingPlaylist));
        IsRestoringReports = bus.GetStateMessage<ProgressMessageBase, GlobalProgressStateProvider>(nameof(IsRestoringReports));
        IsFetchingMultigameData = bus.GetStateMessage<ProgressMessageBase, GlobalProgressStateProvider>(nameof(IsFetchingMultigameData));
    }

    public IStateMessage<ProgressMessageBase> IsLoggingIn { get; }
    public IStateMessage<ProgressMessageBase> IsFetchingReports { get; }
    public IStateMessage<ProgressMessageBase> IsGeneratingPlaylist { get; }
    public IStateMessage<ProgressMessageBase> IsRestoringReports { get; }
    public IStateMessage<ProgressMessageBase> IsFetchingMultigameData { get; }
}
