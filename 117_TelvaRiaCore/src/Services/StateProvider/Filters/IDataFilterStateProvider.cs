/*
 * Exposes a state message that carries the selected filter for one data filter type, which must
 * implement IDataFilter.
 */
using TelvaRia.Model.DataFilters;
using Pelberia.Common;

namespace TelvaRia.Core.Services.StateProvider.Filters;

public interface IDataFilterStateProvider<TDataFilter> where TDataFilter : IDataFilter
{   
    IStateMessage<TDataFilter> SelectedFilter { get; }
}
