/*
 * Exposes two application-wide bus channels: the current view's name as a string, and the
 * LaunchContext. Both are built from MessageBus.Current or from a bus the caller supplies.
 */
using ReactiveUI;
using TelvaRia.Core.Extensions;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public class ApplicationStateProvider : IApplicationStateProvider
{
    public ApplicationStateProvider()
        : this(MessageBus.Current)
    {
    }

    public ApplicationStateProvider(IMessageBus bus)
    {
        CurrentView = bus.GetStateMessage<string, ApplicationStateProvider>(nameof(CurrentView));
        LaunchContext = bus.GetStateMessage<LaunchContext, ApplicationStateProvider>(nameof(LaunchContext));
    }

    public IStateMessage<string> CurrentView { get; }
    public IStateMessage<LaunchContext> LaunchContext { get; }
}
