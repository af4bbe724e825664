/*
 * Exposes state messages for the current view name and the launch context.
 */
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public interface IApplicationStateProvider
{
    IStateMessage<string> CurrentView { get; }
    IStateMessage<LaunchContext> LaunchContext { get; }
}
