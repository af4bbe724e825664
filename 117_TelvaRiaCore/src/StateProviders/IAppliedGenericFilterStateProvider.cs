/*
 * Exposes one state message that carries any IDataFilter to apply.
 */
using TelvaRia.Model.DataFilters;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public interface IAppliedGenericFilterStateProvider
{
    IStateMessage<IDataFilter> ApplyFilter { get; }
}
