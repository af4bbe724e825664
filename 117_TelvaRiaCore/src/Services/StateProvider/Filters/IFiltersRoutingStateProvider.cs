/*
 * Exposes the current filter view model as a message-bus state message, typed over the IDataFilter
 * base.
 */
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using Pelberia.Common;

namespace TelvaRia.Core.Services.StateProvider.Filters;

public interface IFiltersRoutingStateProvider
{
    MessageBusStateMessage<IFilterViewModel<IDataFilter>> CurrentFilter { get; }
}
