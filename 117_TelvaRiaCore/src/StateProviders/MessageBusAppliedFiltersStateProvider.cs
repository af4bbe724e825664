/*
 * Provides five bus channels for filtering. They cover applying a generic data filter or a team
 * filter, resetting all filters, announcing loaded multigame heat-map shots, and reporting a
 * filter refresh with a string payload.
 */
using System.Collections.Generic;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Core.StateProviders;

/// <summary>
/// This one class implements both filter interfaces, so a single instance can be handed out for
/// either.
/// </summary>
public class MessageBusAppliedFiltersStateProvider : IAppliedFilterStateProvider, IAppliedGenericFilterStateProvider
{
    public MessageBusAppliedFiltersStateProvider()
        : this(MessageBus.Current)
    {
    }

    public MessageBusAppliedFiltersStateProvider(IMessageBus bus)
    {
        ApplyFilter = bus.GetStateMessage<IDataFilter, MessageBusAppliedFiltersStateProvider>(nameof(ApplyFilter));
        ApplyTeamFilter = bus.GetStateMessage<TeamFilterArgs, MessageBusAppliedFiltersStateProvider>(nameof(ApplyTeamFilter));
        // ResetAllFilters carries no payload and acts as a bare signal.
        ResetAllFilters = bus.GetStateMessage<MessageBusAppliedFiltersStateProvider>(nameof(ResetAllFilters));
        MultigameShotsLoaded = bus.GetStateMessage<IReadOnlyCollection<HeatMapShot>, MessageBusAppliedFiltersStateProvider>(nameof(MultigameShotsLoaded));
        FiltersRefreshed = bus.GetStateMessage<string, MessageBusAppliedFiltersStateProvider>(nameof(FiltersRefreshed));
    }

    public IStateMessage<IDataFilter> ApplyFilter { get; }
    public IStateMessage<TeamFilterArgs> ApplyTeamFilter { get; }
    public IStateMessage ResetAllFilters { get; }
    public IStateMessage<IReadOnlyCollection<HeatMapShot>> MultigameShotsLoaded { get; }
    public IStateMessage<string> FiltersRefreshed { get; }
}
