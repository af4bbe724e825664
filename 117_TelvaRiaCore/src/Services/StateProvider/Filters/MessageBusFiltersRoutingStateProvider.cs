/*
 * Holds one state message for the current filter view model, bound to a ReactiveUI bus; the
 * parameterless constructor falls back to the shared MessageBus.Current.
 */
using Pelberia.Common;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Core.Services.StateProvider;

namespace TelvaRia.Core.Services.StateProvider.Filters;

public class MessageBusFiltersRoutingStateProvider : IFiltersRoutingStateProvider
{
    public MessageBusFiltersRoutingStateProvider() : this(ReactiveUI.MessageBus.Current)
    {
    }

    public MessageBusFiltersRoutingStateProvider(ReactiveUI.IMessageBus bus)
    {
        var parentKey = "FiltersRouting";

        // The key resolves to "FiltersRouting.CurrentFilter".
        CurrentFilter = new MessageBusStateMessage<IFilterViewModel<IDataFilter>>(bus, $"{parentKey}.CurrentFilter");
    }

    public MessageBusStateMessage<IFilterViewModel<IDataFilter>> CurrentFilter { get; }
}
